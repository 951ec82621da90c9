/*
 * Unlocks map-progress achievements. ProcessMapAchievemnt checks the selected profile's last
 * dungeon and stage against each completion definition in the achievement config. On the Amazon
 * store it reports newly passed ones to GameCircle at 100 percent and saves the enlarged unlocked
 * list. GameCircle result events are hooked only on that store, and only while the component is
 * enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {

	public void Start () {
		
	}
	
	void OnEnable() {
        if (Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon)) {
            GameCircleManager.updateAchievementFailedEvent += updateAchievementFailedEvent;
            GameCircleManager.updateAchievementSucceededEvent += updateAchievementSucceededEvent;
        }
	}
	
	void OnDisable() {
		if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store),Manager.Store.Amazon)) {
			GameCircleManager.updateAchievementFailedEvent -= updateAchievementFailedEvent;
			GameCircleManager.updateAchievementSucceededEvent -= updateAchievementSucceededEvent;
		}
	}
	
	public void ProcessMapAchievemnt () {
		List<string> NewUnlockAchData = Manager.UserProfileManager.loadAchievementList();
		
		int DungeonNumber = Manager.UserProfileManager.GetSelectedProfile().GetLastDungeon();
		int MapStage = Manager.UserProfileManager.GetSelectedProfile().GetLastStage(DungeonNumber);
		
		List<Definition> CompleteMapList = Extensions.ArrayToList<Definition>(Manager.AchConfig.CompleteMapList);
		
		
		bool saveAchData = false;
		
        for (int checkComplete=0; checkComplete<CompleteMapList.Count; checkComplete++) {
			// Definitions lacking a dungeon or stage attribute, or already in the unlocked list,
			// are skipped, so no achievement is reported twice.
			if(CompleteMapList[checkComplete].AttributeMap.Contains("dungeon") && CompleteMapList[checkComplete].AttributeMap.Contains("stage") && 
			   !NewUnlockAchData.Contains(CompleteMapList[checkComplete].Key) )
			{
				int Dungeon_BenchMark = int.Parse((string)CompleteMapList[checkComplete].AttributeMap["dungeon"]);
				int Stage_BenchMark = int.Parse ((string)CompleteMapList[checkComplete].AttributeMap["stage"]);
				
				// Progress must be strictly past the benchmark. At dungeon 2 stage 3, the
				// benchmarks dungeon 1 stage 9 and dungeon 2 stage 2 qualify, while dungeon 2
				// stage 3 does not.
				if(DungeonNumber > Dungeon_BenchMark || (DungeonNumber == Dungeon_BenchMark && MapStage > Stage_BenchMark)) {
					Debug.Log ("get map achievement "+CompleteMapList[checkComplete].Key);
					if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store),Manager.Store.Amazon)) {
                        GameCircle.updateAchievementProgress(CompleteMapList[checkComplete].Key, 100f);
						NewUnlockAchData.Add (CompleteMapList[checkComplete].Key);
						saveAchData = true;
					} else {
						// On other stores the loop ends at the first qualifying entry without
						// recording it, so saveAchData stays false and nothing is saved.
						break;
					}
				}
			}
			
		}
		if(saveAchData) {
			Manager.UserProfileManager.SaveAchievement (NewUnlockAchData);
		}
	}
	
	
	private void updateAchievementFailedEvent(string param) {

	}

	private void updateAchievementSucceededEvent () {
	}
	
}
