/*
 * Handles the game core state's start and end. When entered in a state named GameEnd, it logs the
 * result and loads the next scene. Otherwise it waits in OnUpdate until the hero is summoned, the
 * environment has loaded and the level no longer pends its start, then fires sendEvent once. The
 * PVE path goes to map selection, the title or the ending. The PVP path trims the saved PVP item
 * slots, reloads the PVP profile and returns to the lobby.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Game Logic - Main Game")]
	[Tooltip("Load stage element")]
	public class LoadStage : FsmStateAction
	{
        [RequiredField]
        public FsmOwnerDefault gameCoreObject;

		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;

        public bool tutorialMode = false;
	
		UnitManager unitManager;
        EnvManager envManager;
        LevelManager levelManager;

		public override void Reset()
		{
            gameCoreObject = null;
			sendEvent = null;
		}

		public override void OnEnter()
		{
			GameObject gameCore = Fsm.GetOwnerDefaultTarget(gameCoreObject);
			unitManager = gameCore.GetComponent<UnitManager>();
            envManager = gameCore.GetComponent<EnvManager>();
            levelManager = gameCore.GetComponent<LevelManager>();
			
			// The branch depends on the name of the state holding this action, so renaming the
			// GameEnd state changes which branch runs.
			if(Fsm.ActiveState.Name == "GameEnd") {	
				 
				UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();			
				if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) {
                    if(tutorialMode) {
                        Muneris.LogEvent("[PVE] End Tutorial");
                        // A tutorial reached from the Option scene returns to Title; any other
                        // tutorial goes to MapSelection.
                        if(Manager.SceneManager.LastScene == Scene.Option) {
                            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Title);
                        }
                        else {
                            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
                        }
                    }
                    else {
                        Debug.Log("GameEnded " + 
                                  "CurrentStage" + userProfile.CurrentDungeon + " " + userProfile.CurrentStage);	
                        // The Ending scene loads only when the profile reports the game finished
                        // and this stage was won.
                        if(userProfile.IsGameEnded && 
                           levelManager.PlayerWinLose == PlayerWinLose.Win) {		
                            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Ending);	
                        }
                        else {
                            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
                        }			
					}
					
					
					
					if(levelManager.PlayerWinLose != PlayerWinLose.Draw) {
                        Dictionary<string, object> flurryMapData = new Dictionary<string, object>();					
                        flurryMapData.Add("Hero", Manager.UserProfileManager.GetSelectedHero());	
                        flurryMapData.Add("WinLose", levelManager.PlayerWinLose.ToString());	

                        for(int i = 0; i < userProfile.SelectedSummonArmy.Count; i++) {
                            flurryMapData.Add("equipedArmy" + i, userProfile.SelectedSummonArmy[i]);
                        }

                        for(int i = 0; i < userProfile.SelectedSP.Count; i++) {
                            flurryMapData.Add("equipedSP" + i, userProfile.SelectedSP[i]);
                        }

                        if(userProfile.ActivatedItem.Count > 0) {
                            flurryMapData.Add("usedItem", userProfile.ActivatedItem[0]);
                        }
					}
				}
				else {
		
					// Every non-PVE mode takes this branch. It needs an object named Timer, and
					// the logged remaining time is the time limit minus the elapsed seconds.
					GameTimer gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
					
					List<string> flurryMapData = new List<string>();					
					flurryMapData.Add("Hero");
					flurryMapData.Add(Manager.UserProfileManager.GetSelectedHero());	
					flurryMapData.Add("WinLose");
					flurryMapData.Add(levelManager.PlayerWinLose.ToString());	
					flurryMapData.Add("Remain Time");
					flurryMapData.Add(FormatTime(gameTimer.TimeLimit - gameTimer.GetTimeBaseOnSecond()));	
					for(int i=0; i < userProfile.SelectedSummonArmy.Count; i++) {
						flurryMapData.Add("equipedArmy" + i);
						flurryMapData.Add(userProfile.SelectedSummonArmy[i]);
					}
					
					for(int i=0; i < userProfile.SelectedSP.Count; i++) {
						flurryMapData.Add("equipedSP" + i);
						flurryMapData.Add(userProfile.SelectedSP[i]);
					}
				
					Muneris.LogEventParams("[PVP] End of PVP", flurryMapData.ToArray());
					
					// Works on a copy of the quantities. Slots 0 to 3 are always kept; later slots
					// are kept only while their item's quantity is above zero. For example, keys
					// [a,b,c,d,e,f] with e at 0 and f at 2 become [a,b,c,d,f].
					Dictionary<string, int> inGameItemQty = new Dictionary<string, int>(Manager.UserProfileManager.GetSelectedProfile().InGameItemQty);

                    List<string> refItemKey = userProfile.SlotItemKey[1];
                    List<string> usableItemKey = new List<string>();

                    for(int i = 0; i < refItemKey.Count; i++) {
                        if(i > 3) {
                            if(inGameItemQty.ContainsKey(refItemKey[i]) && inGameItemQty[refItemKey[i]] > 0) {
                                usableItemKey.Add(refItemKey[i]);
                            }
                        }
                        else { 
                            usableItemKey.Add(refItemKey[i]);
                        }
                    }
                    userProfile.SlotItemKey[1] = usableItemKey;
                    
                    // The trimmed list is written before the profile reload, and the mode is then
                    // set to PVP before the lobby loads.
                    Manager.UserProfileManager.ReloadPVPProfile();
					Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
					Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
				}
			}
				
			// Runs on every entry, including the GameEnd path: in FakePVP it switches off the
			// summoned enemy hero's FSM.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP &&
				unitManager.SummonedEnemyHero != null) {
				unitManager.SummonedEnemyHero.Fsm.enabled = false;
			}

		}
		
		/// <summary>
		/// Formats minutes and seconds from the truncated whole seconds: 125.7 becomes 125, which
		/// gives "2:05".
		/// </summary>
		private string FormatTime(float second) {
			int left = (int) second / 60;
			int right = (int) second % 60;
			
			return left.ToString("0") + ":" + right.ToString("00");
		}	
		
		/// <summary>
		/// Polls every frame but never fires while in GameEnd. Finish() stops the polling once the
		/// event has been sent.
		/// </summary>
		public override void OnUpdate()
		{	
			// wait for the level to turn off the pending condition
		    if(Fsm.ActiveState!= null && Fsm.ActiveState.Name != "GameEnd" && unitManager != null && unitManager.IsSummonedHero && envManager.IsFinishLoad && !levelManager.PendingStartGame)		
			{
				Debug.Log("loadstage send event " + sendEvent.Name);
				Fsm.Event(sendEvent);
				Finish();
			}
		}


	}
}
