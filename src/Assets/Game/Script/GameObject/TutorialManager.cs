/*
 * Drives an in-game tutorial. It loads a section's list of step definitions from
 * Manager.TutorialConfig, tracks the current step through tutorialID, and carries out what a step
 * asks for: placing an arrow or pointer, moving the camera, spawning an enemy or item, or
 * unlocking the skill and summon buttons. InitTutorial must run first, because it builds the named
 * UI anchor map and fetches the TutorialObjectCollector that most other methods read. The pause
 * button and the Escape key open a skip popup; confirming it ends the tutorial and loads another
 * scene, while other answers restore the arrow and pointer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour 
{
	/// <summary>
	/// Internal config keys: the ally used by setupSummon, and one skill per hero that setupSkill
	/// picks from.
	/// </summary>
	public const string TUTORIAL_ALLY_KEY = "G01";
	public const string TUTORIAL_HERO01_SKILL_KEY = "HEROSP04";
	public const string TUTORIAL_HERO02_SKILL_KEY = "HEROSP08";
	public const string TUTORIAL_HERO03_SKILL_KEY = "HEROSP12";
	
	/// <summary>
	/// Condition a step asks the game to watch for. TutorialPopupControl sets tutorialChecking by
	/// parsing a step's "tutorialChecking" attribute as an enum name.
	/// </summary>
	public enum TutorialChecking
	{
		NONE = 0,
		HERO_MOVE = 1,
		ENEMY_COMING = 2,
		KILL_ENEMY = 3,
		ENEMY_ATTACK = 4,
		SKILL_ATTACK = 5,
		DROP_COINS = 6,
		SUMMON_ALLY = 7,
		DROP_MP = 8,
		PICK_ITEM = 9,
		USE_ITEM = 10,
		MP_LEVEL_UP = 11,
		DESTROY_PORTA = 12,	
	}
	
	/// <summary>
	/// Camera focus parsed by name from a step's "cameraTarget" attribute and applied by
	/// ChangeCameraTarget.
	/// </summary>
	public enum CameraTarget
	{
		NONE = 0,
		HOME_PORTAL = 1,
		ENEMY_PORTAL = 2,
		HERO = 3,
		ALLY = 4,
		ENEMY = 5,
	}
	
	/// <summary>
	/// Step actions parsed by name from a step's "tutorialAction" attribute and run by
	/// DoTutorialAction.
	/// </summary>
	public enum TutorialAction
	{
		NONE = 0,
		SETUP_SKILL = 1,
		SETUP_SUMMON = 2,
		SWITCH_SKILL = 3,
		SWITCH_SUMMON = 4,
		OPEN_ITEMS = 5,
	}	
	
	public TutorialChecking tutorialChecking = TutorialChecking.NONE;
	public CameraTarget cameraChangeTarget = CameraTarget.HERO;
	public TutorialAction tutorialAction = TutorialAction.NONE;
	
	/// <summary>
	/// Scene objects whose names become keys in tutorialPointsObject, so a step can refer to them
	/// as "UI:&lt;name&gt;".
	/// </summary>
	[SerializeField] private GameObject[] tutorialObjects;
	[SerializeField] private GameObject arrow;
	[SerializeField] private GameObject pointer;
	[SerializeField] private UIPanel tutorialPanel;
	[SerializeField] private UIButtonEventDispatcher pauseButEventDisp;

	private Dictionary<string, Transform> tutorialPointsObject;
	public Dictionary<string, Transform> TutorialPointsObject
	{
		get{return tutorialPointsObject;}
		set{tutorialPointsObject=value;}
	}
	private TutorialObjectCollector objectCollector;
	public PopupController dialogPopup;
	private DialogPopup tutorialPopup;
	
	/// <summary>
	/// Visibility of the pointer and arrow, saved when the skip popup opens and restored when it is
	/// dismissed.
	/// </summary>
	private bool pointerShowing;
	private bool arrowShowing;
	
	/// <summary>
	/// Current section number, and the index of the current step within tutorialList.
	/// </summary>
	public int tutorialSection;
	public int tutorialID;
	public Character enemy;
	public Character ally;
	public Item dropItem;
	ArrayList tutorialList;
	PopupController popupController;

	/// <summary>
	/// Duplicate names in tutorialObjects make Dictionary.Add throw. If no object named "GameCore"
	/// exists, the method returns before the popup is registered or any section is loaded.
	/// Otherwise the collector looks up its objects if that has not happened yet, the WaveResolver
	/// is disabled, the switch button is locked, the item slot is put in demo mode, and the
	/// starting section is loaded last.
	/// </summary>
	public void InitTutorial()
	{
		pauseButEventDisp.ClickHandler += PauseButtonHandler;
		arrow.SetActiveRecursively (false);
		pointer.active = false;
		
		Debug.Log("TutorialManager InitTutorial");
		tutorialPanel.enabled = true;
		tutorialPointsObject = new Dictionary<string, Transform>();
		foreach(GameObject key in tutorialObjects){
			tutorialPointsObject.Add (key.name, key.transform);
		}
		
		GameObject gameCore = GameObject.Find("GameCore");
		if (gameCore == null) {return;}
		Manager.PopupManager.AddPopController(dialogPopup);
		
		objectCollector = gameCore.GetComponent<TutorialObjectCollector>();
		objectCollector.tutorialManager = this;
		if (objectCollector.gameCoreObject == null){
			objectCollector.FindObjects();
		}
		objectCollector.waveResolver.enabled = false;
		objectCollector.gameObject.active = true;
		objectCollector.switchButton.disableSwitch = true;
		objectCollector.slotItemButton.demoItem = true;
		
		LoadSection(tutorialSection);
	}

	/// <summary>
	/// Builds a message-popup definition on the fly, with the localized "txt_skipPopup" text and no
	/// close button. It hides the arrow and pointer while remembering their state, and pauses the
	/// level unless it is already paused. Update calls this with a null sender when Escape is
	/// pressed.
	/// </summary>
	public void PauseButtonHandler (GameObject sender)
	{
		Localization localize = Localization.instance;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Title", " ");
		hashtable.Add("Message", localize.Get("txt_skipPopup"));
		hashtable.Add("CloseButtonVisible","False");
		string key = ((int)PopupType.Massage).ToString();
		Definition tutorialDef = new Definition(key);
		tutorialDef.AttributeMap = hashtable;
		popupController = Manager.PopupManager.ShowPopup(PauseResponse, tutorialDef);
		pointerShowing = pointer.active;
		pointer.active = false;
		arrowShowing = arrow.active;
		arrow.SetActiveRecursively(false);
		if(!objectCollector.levelManager.isGamePaused())
		{
			objectCollector.levelManager.PauseInGame();
		}
	}

	/// <summary>
	/// PauseInGame is called here while the game is paused, so calling it again resumes the level.
	/// Confirm resumes and ends the tutorial. Cancel, Close and FinishHide resume, put the pointer
	/// and arrow back to their saved visibility, and clear the saved flags.
	/// </summary>
	private void PauseResponse(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			if(objectCollector.levelManager.isGamePaused())
			{
				objectCollector.levelManager.PauseInGame();
			}
			EndTutorial();
			break;
		case PopupResponse.Cancel:
		case PopupResponse.Close:
		case PopupResponse.FinishHide:
			if(objectCollector.levelManager.isGamePaused())
			{
				objectCollector.levelManager.PauseInGame();
			}
			pointer.active = pointerShowing;
			pointerShowing = false;
			arrow.SetActiveRecursively(arrowShowing);
			arrowShowing = false;
			break;
		}
	}
	
	
	
	/// <summary>
	/// Always hides the arrow first, so passing false, having no current step, or a step without
	/// "arrowPosition" leaves it hidden. "arrowDirection" is a Z rotation in degrees; for example,
	/// "90" turns the arrow a quarter turn.
	/// </summary>
	public void setArrowPoint(bool show){
		arrow.SetActiveRecursively (false);
		if (!show){return;}
		Definition tutorialDef = GetTutorialDefinition ();
		if (tutorialDef == null) {return;}
		if (tutorialDef.AttributeMap["arrowPosition"] != null) {
			arrow.SetActiveRecursively (true);
			arrow.transform.position = GetTargetPointFromString (
																tutorialDef.GetAttributeValue("arrowPosition"), Vector3.zero);
		}
		if (tutorialDef.AttributeMap["arrowDirection"] != null) {
			float arrowDir = float.Parse (tutorialDef.GetAttributeValue("arrowDirection"));
			arrow.transform.eulerAngles = new Vector3 (0f, 0f, arrowDir);
		}
			
	}
	
	/// <summary>
	/// Shows or hides the pointer. When shown, it moves to the step's "pointerPosition" if that
	/// attribute is present, and otherwise stays where it was.
	/// </summary>
	public void showPointer(bool show){
		pointer.active = show;
		if (show){
			Definition tutorialDef = GetTutorialDefinition ();
			if (tutorialDef.AttributeMap["pointerPosition"] != null) {
				pointer.transform.position = GetTargetPointFromString (
																	tutorialDef.GetAttributeValue("pointerPosition"), Vector3.zero);
			}
		} 
		
	}
	
	/// <summary>
	/// Spawns an enemy from the army config at pos. The spawn name joins tutorialID and key; for
	/// example, step 3 with key "E01" gives "T3_E01". The Character is kept in enemy so that the
	/// ENEMY camera target can use it.
	/// </summary>
	public void AddEnemy (string key, Vector3 pos)
	{
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey (key);		
		GameObject enemyObj = objectCollector.unitManager.UnitSpawn ("T"+tutorialID+"_"+ key, unitDef, pos , UnitOwner.Enemy, true);
		enemy = enemyObj.GetComponentInChildren<Character> ();
	}
	
	/// <summary>
	/// Works on a DeepClone of the config definition and sets "affectedValue" to "1" on the clone
	/// before loading the item at pos.
	/// </summary>
	public void AddItem (string key, Vector3 pos)
	{
		Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey (key).DeepClone<Definition> ();
		itemDef.AttributeMap["affectedValue"] = "1";			
		dropItem = objectCollector.dropItemsManager.LoadItem (itemDef).GetComponent<Item>();
		dropItem.SetAppearTime (10000f);
		dropItem.gameObject.transform.position = pos;
	}
	
	public void SetAlly(GameObject allyObject)
	{
		ally = allyObject.GetComponentInChildren<Character>();
	}
	
	/// <summary>
	/// Parses step position strings. "UI:&lt;name&gt;" returns that anchor's position from
	/// tutorialPointsObject, and an unknown name throws KeyNotFoundException. "Point:x,y" gives a
	/// point with z 0; for example, "Point:1.5,-2" becomes (1.5, -2, 0). Any other form returns
	/// def.
	/// </summary>
	private Vector3 GetTargetPointFromString (string src, Vector3 def)
	{
		Debug.Log("GetTargetPointFromString - "+src);
		string[] split = src.Split(':');
		if (split.Length == 2) {
			if (split[0] == "UI") {
				return tutorialPointsObject[split[1]].position;
			} else if (split[0] == "Point") {
				string[] posString = split[1].Split (',');
				return new Vector3(float.Parse(posString[0]), float.Parse(posString[1]), 0);
			} else {
				return def;
			}
		} else {
			return def;
		}
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the rest of this method still runs.
	/// On a first completion, it sets isPassedTutorial, saves the profile, and then goes to Option
	/// if the last scene was Option, otherwise to MapSelection. On a replay, it goes straight to
	/// Option.
	/// </summary>
	public void EndTutorial() 
	{
		Destroy(this.gameObject);
		Manager.M2Wrapper.CompleteAction("FinishedTutorial");	
		Manager.UserProfileManager.ActiveTutorial = false;
		if (Manager.PopupManager.IsShowing)
		{
			Manager.PopupManager.ForceHidePopup(PopupType.Tutorial);
		}
		if (Manager.UserProfileManager.isPassedTutorial) {
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
		} else {
			Manager.UserProfileManager.isPassedTutorial = true;
			Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
			if (Manager.SceneManager.LastScene == Scene.Option) {
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);			
			} else {
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);			
			}
		}
	}
	
	/// <summary>
	/// Picks the tutorial skill for the profile's hero; a HeroKey other than Hero1 to Hero3 leaves
	/// the key empty for the config lookup. The cloned definition gets the given cooldown and is
	/// used both to set up the skill button and as the hero's only skill definition.
	/// </summary>
	public void setupSkill(int coolDownTime){
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile ();
		string skillKey = string.Empty;
		if (userProfile.HeroKey == "Hero1"){
			skillKey = TUTORIAL_HERO01_SKILL_KEY;
		} else if (userProfile.HeroKey == "Hero2") {
			skillKey = TUTORIAL_HERO02_SKILL_KEY;			
		} else if (userProfile.HeroKey == "Hero3") {
			skillKey = TUTORIAL_HERO03_SKILL_KEY;
		}
		Definition skillDef = Manager.SpConfig.GetDefinitionByInternalKey (skillKey).DeepClone<Definition> ();
		skillDef.AttributeMap["attackCoolDown"] = coolDownTime.ToString();
		objectCollector.skillButton.SetupButton (skillDef, 0);
		objectCollector.skillButton.DisableButton (false);
		objectCollector.skillButton.UnLockButton ();
		objectCollector.unitManager.SummonedHero.SpDef = new List<Definition>{skillDef};
	}
	
	/// <summary>
	/// Points the summon button at index 2 for both summoning and cooldown, and sets it up with the
	/// tutorial ally. It then turns back on what TutorialSetup switched off and adds 9 MP to the
	/// player's pool.
	/// </summary>
	public void setupSummon() {
		objectCollector.summonButton.coolDownTimerIndex = 2;
		objectCollector.summonButton.summonIndex = 2;
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey (TUTORIAL_ALLY_KEY);
		objectCollector.summonButton.SetupButton (unitDef);
		objectCollector.summonButton.DisableButton (false);
		objectCollector.summonButton.enabled = true;
		objectCollector.summonButton.collider.enabled = true;
		objectCollector.summonButton.gameObject.active = true;
		MPGenerator.PlayerMP += 9f;
	}
	
	/// <summary>
	/// Home portal, hero and ally use an X offset of -1, and the enemy portal and enemy use +1;
	/// NONE behaves like HERO. ENEMY and ALLY need enemy or ally to have been set first by AddEnemy
	/// or SetAlly.
	/// </summary>
	public void ChangeCameraTarget(CameraTarget target){
		switch (target) {
		case CameraTarget.NONE:
			objectCollector.cameraMove.ChangeXDiff (-1f);
			objectCollector.cameraMove.ChangeTarget(objectCollector.unitManager.SummonedHero.transform.parent.gameObject);			
			break;
		case CameraTarget.HOME_PORTAL:
			objectCollector.cameraMove.ChangeXDiff (-1f);
			objectCollector.cameraMove.ChangeTarget(objectCollector.unitManager.HomePortal.transform.parent.gameObject);
			break;
		case CameraTarget.ENEMY_PORTAL:
			objectCollector.cameraMove.ChangeXDiff (1f);
			objectCollector.cameraMove.ChangeTarget(objectCollector.unitManager.EnemyPortal.transform.parent.gameObject);			
			break;
		case CameraTarget.HERO:
			objectCollector.cameraMove.ChangeXDiff (-1f);
			objectCollector.cameraMove.ChangeTarget(objectCollector.unitManager.SummonedHero.transform.parent.gameObject);			
			break;		
		case CameraTarget.ENEMY:
			objectCollector.cameraMove.ChangeXDiff (1f);
			objectCollector.cameraMove.ChangeTarget(enemy.transform.parent.gameObject);			
			break;		
		case CameraTarget.ALLY:
			objectCollector.cameraMove.ChangeXDiff (-1f);
			objectCollector.cameraMove.ChangeTarget(ally.transform.parent.gameObject);			
			break;		
		}
	}
	
	/// <summary>
	/// Records the action before running it; NONE and SWITCH_SUMMON do nothing beyond that.
	/// OPEN_ITEMS opens the item panel only if it is not already showing. SETUP_SKILL uses a
	/// cooldown of 1, and SWITCH_SKILL unlocks the switch button before switching.
	/// </summary>
	public void DoTutorialAction(TutorialAction action){
		tutorialAction = action;
		switch (action) {		
		case TutorialAction.NONE:
			break;		
		case TutorialAction.OPEN_ITEMS:
			if (!objectCollector.itemPanel.isShowing){
				objectCollector.itemPanel.OnReleaseItemButton();
			}
			break;		
		case TutorialAction.SETUP_SKILL:
			setupSkill (1);
			break;		
		case TutorialAction.SETUP_SUMMON:
			setupSummon ();
			break;		
		case TutorialAction.SWITCH_SKILL:
			objectCollector.switchButton.disableSwitch = false;
			objectCollector.switchButton.Switch();
			break;		
		case TutorialAction.SWITCH_SUMMON:
			break;		
		}
	}
	
	/// <summary>
	/// Resets tutorialID to 0 so the new section starts at its first step.
	/// </summary>
	public void LoadSection(int sectionId){
		Debug.Log("LoadSection - "+sectionId);
		tutorialID = 0;
		tutorialSection = sectionId;
		tutorialList = Manager.TutorialConfig.GetTutorialListBySection(tutorialSection);
	}
	
	/// <summary>
	/// Reads "nextSection" from the current step; without it, both the section and tutorialID stay
	/// as they are.
	/// </summary>
	public void LoadNextSection(){
		if (GetTutorialDefinition ().AttributeMap ["nextSection"] != null) {
			LoadSection (int.Parse(GetTutorialDefinition ().GetAttributeValue("nextSection")));
		}
	}
	
	/// <summary>
	/// Returns null once tutorialID reaches the list's length; for example, a list of 4 steps with
	/// ID 4.
	/// </summary>
	public Definition GetTutorialDefinition(){
		if (tutorialList.Count > tutorialID) {
			return tutorialList [tutorialID] as Definition;
		}
		return null;
	}
	
	/// <summary>
	/// Advances the step index and returns the new current step, or null past the end.
	/// </summary>
	public Definition GetNextTutorialDefinition(){
		tutorialID++;
		return GetTutorialDefinition ();
	}
	
	/// <summary>
	/// While paused, Escape hides the popup held from PauseButtonHandler, if there is one, and
	/// drops the reference. While not paused, Escape opens the skip popup.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(objectCollector.levelManager.isGamePaused())
			{
				if (popupController != null) {
					Manager.PopupManager.HidePopup(popupController.showTicket);
					popupController = null;	
			
				}
			}
			else
			{
				PauseButtonHandler(null);
			}
		}
	}
}
