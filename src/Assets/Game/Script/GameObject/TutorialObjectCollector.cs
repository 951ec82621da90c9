/*
 * Holds references to the game-core managers, the main camera's mover and the named in-game
 * buttons, so the tutorial code can reach them through one component. FindObjects fills each field
 * by looking up fixed scene object names; if a name is missing, GameObject.Find returns null and
 * the GetComponent call after it throws. TutorialManager calls FindObjects when gameCoreObject is
 * still unset, and assigns tutorialManager itself.
 */
using UnityEngine;

public class TutorialObjectCollector : MonoBehaviour
{
	public GameObject gameCoreObject;
	public LevelManager levelManager;
	public UnitManager unitManager;
	public DropItemsManager dropItemsManager;
	public MPGenerator mpGenerator;
	public WaveResolver waveResolver;
	public CameraMove cameraMove;
	
	public HeroControlButton moveLeft;
	public HeroControlButton moveRight;
	
	public TutorialManager tutorialManager;
	
	public SkillButton skillButton;
	public SummonButton summonButton;
	public SlotItemButton slotItemButton;
	public ItemPanel itemPanel;
	public MPButton mpButton;
	public PauseButton pauseButton;
	public InGameSwitchButton switchButton;

	/// <summary>
	/// The manager components all come from the one "GameCore" object, and the camera mover comes
	/// from Camera.mainCamera.
	/// </summary>
	public void FindObjects()
	{
		gameCoreObject = GameObject.Find("GameCore");
		levelManager = gameCoreObject.GetComponent<LevelManager>();
		unitManager = gameCoreObject.GetComponent<UnitManager>();
		dropItemsManager = gameCoreObject.GetComponent<DropItemsManager>();
		mpGenerator = gameCoreObject.GetComponent<MPGenerator>();
		waveResolver = gameCoreObject.GetComponent<WaveResolver>();
		cameraMove = Camera.mainCamera.GetComponent<CameraMove>();
		
		moveLeft = GameObject.Find ("Left").GetComponent<HeroControlButton>();
		moveRight = GameObject.Find ("Right").GetComponent<HeroControlButton>();
		
		skillButton = GameObject.Find ("Skill01").GetComponent<SkillButton>();
		summonButton = GameObject.Find ("Summon01").GetComponent<SummonButton>();
		slotItemButton = GameObject.Find ("ItemButton07").GetComponent<SlotItemButton>();
		
		itemPanel = GameObject.Find ("ItemControl").GetComponent<ItemPanel>();
		mpButton = GameObject.Find ("PopCorn").GetComponent<MPButton>();
		pauseButton = GameObject.Find ("Pause").GetComponent<PauseButton>();
		switchButton = GameObject.Find ("SwitchButton").GetComponent<InGameSwitchButton>();

	}
}
