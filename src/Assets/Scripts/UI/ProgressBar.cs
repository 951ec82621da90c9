/*
 * Fills a sprite with the share of enemies dead. In PVE, Start totals every wave's army,
 * AddStageEnemies can raise that total later, and UnitDead counts each death, and every change
 * redraws the bar.
 */
using UnityEngine;

//Stage progress: the share of the stage's enemies killed so far
public class ProgressBar : MonoBehaviour {
	[SerializeField] private UIFilledSprite progressSprite;
	private int stageEnemies;
	private int deadEnemies;

	public void Start () {
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		if (userProfile.GameMode == GamePlayMode.PVE) {
			LevelDefinition level = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
			for (int i = 0; i < level.WaveList.Count; i++) {
				AddStageEnemies(((WaveDefinition)level.WaveList[i]).ArmyCount());
			}
		}
		UpdateBar();
	}

	public void AddStageEnemies (int count) {
		stageEnemies += count;
		UpdateBar();
	}

	public void UnitDead (object sender) {
		deadEnemies++;
		UpdateBar();
	}

	private void UpdateBar () {
		// With no enemies counted the bar stays empty rather than dividing by zero; 3 dead of 12
		// fills 0.25.
		progressSprite.fillAmount = stageEnemies > 0 ? (float)deadEnemies / stageEnemies : 0f;
	}
}
