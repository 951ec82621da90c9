/*
 * Ends a battle. On state entry it stops MP generation, works out the result (win, lose or draw)
 * and the coins and gems to award, and shows the result popup with those values in its attribute
 * map. PVE awards come from the level definition, scaled by replay factors. PVP awards are fixed
 * base points plus a bonus. The popup calls back into ResultPopupHandler: when it finishes
 * showing, the awards computed in OnEnter are credited, progress and picked items are saved and
 * analytics are logged; on Confirm the FSM moves on through sendEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Game Logic - Main Game")]
    [Tooltip("End Game Result")]
    public class EndGameResult : FsmStateAction
    {
        /// <summary>
        /// Base PVP coin awards for each outcome, with a bonus added on top:
        /// LevelManager.PvpAwardPoint for a win or a loss, and the player's unit counter award for
        /// a draw. Example: a PVP win with PvpAwardPoint 30 gives 100 + 30 = 130 coins.
        /// </summary>
        private const int PVP_WIN_AWARD_POINT = 100;
        private const int PVP_LOSE_AWARD_POINT = 50;
        private const int PVP_DRAW_AWARD_POINT = 25;

        [RequiredField]
        [Tooltip("Trigger Spawn Wave Timer")]
        public FsmOwnerDefault spawnTimerObject;

        [RequiredField]
        [Tooltip("Trigger MP Generator")]
        public FsmOwnerDefault mpGeneratorObject;

        [RequiredField]
        [Tooltip("Result Panel")]
        public FsmOwnerDefault resultPanelObject;

        public FsmEvent sendEvent;

        private GameTimer waveTimer;
        private MPGenerator mpGenerator;
        private UnitManager unitManager;
        private ResultPanel resultPanel;
        private LevelManager levelManager;
        private DropItemsManager dropItemsManager;

        /// <summary>
        /// Computed in OnEnter and credited to the profile later in ResultPopupHandler, so both
        /// must run on the same instance. A branch that sets neither field leaves it holding its
        /// previous value.
        /// </summary>
        private int awardCoins;
        private int awardGems;
        
        public override void Reset()
        {
            spawnTimerObject = null;
        }

        // Code that runs on entering the state.
        public override void OnEnter()
        {
		
            // The resolved objects are used without null checks, so both owners must resolve. The
            // MP object must carry LevelManager and DropItemsManager, and UnitManager too for a
            // draw. Only MPGenerator is checked before use.
            GameObject spawnTimer = Fsm.GetOwnerDefaultTarget(spawnTimerObject);
            waveTimer = spawnTimer.GetComponent<GameTimer>();

            GameObject mpObject = Fsm.GetOwnerDefaultTarget(mpGeneratorObject);		
            levelManager = mpObject.GetComponent<LevelManager>();
            unitManager = mpObject.GetComponent<UnitManager>();
            dropItemsManager = mpObject.GetComponent<DropItemsManager>();

            mpGenerator = mpObject.GetComponent<MPGenerator>();
            
            // Switches MP generation off once the battle ends; StartInGame switches the same flag
            // on.
            if(mpGenerator != null)
                mpGenerator.TriggerTimer = false;
				
            // paramMap becomes the popup definition's attribute map, so its keys are the values
            // the result popup is given.
            Hashtable paramMap = new Hashtable();			
            paramMap.Add("BattleResult", levelManager.playerWinLose);

            UserProfileManager userProfileManager = Manager.UserProfileManager;
            UserProfile userProfile = userProfileManager.GetSelectedProfile();	
 
            if(levelManager.playerWinLose == PlayerWinLose.Win) {
                paramMap.Add("ResultTitle","Victory");
                paramMap.Add("SelectedHero", userProfile.IngameHeroKey);	
                if(userProfile.GameMode == GamePlayMode.PVE) {
                    Definition definition = Manager.GameConfig.GetDefinitionByInternalKey("game");
                    
                    float coinsAwardFactor = 1;
                    float gemsAwardFactor = 1;
                    // Replay factors are read as strings from the "game" definition and apply only
                    // when the stage is a replay; otherwise both stay at 1.
                    if(userProfile.IsReplay()) {
                        coinsAwardFactor = float.Parse((string)definition.AttributeMap["coinsAwardReplayFactor"]);
                        gemsAwardFactor = float.Parse((string)definition.AttributeMap["gemsAwardReplayFactor"]);
                    }

                    Definition levelDefinition = Manager.LevelConfig.GetLevelSetting(userProfile.CurrentDungeon, userProfile.CurrentStage);		
                    if(levelDefinition.AttributeMap["award"] != null) {
                        // The level's award string is parsed, scaled and truncated: an award of
                        // "200" with a replay factor of 0.5 gives (int)(200 * 0.5) = 100 coins.
                        // Without an "award" entry no AwardCoinNum is added and awardCoins is not
                        // set.
                        awardCoins = (int)(int.Parse((string)levelDefinition.AttributeMap["award"]) * coinsAwardFactor);
                        paramMap.Add("AwardCoinNum", awardCoins.ToString());
                    }
                    // Picked coins and gems are only displayed here. They are not added to
                    // awardCoins; the handler saves them through DropItemsManager instead.
                    paramMap.Add("PickedCoinNum", dropItemsManager.CollectedCoins.ToString());	

                    if(levelDefinition.AttributeMap["awardGems"] != null) {
                        awardGems = (int)(int.Parse((string)levelDefinition.AttributeMap["awardGems"]) * gemsAwardFactor);
                        paramMap.Add("AwardGemNum", awardGems.ToString());	
                    }
                    paramMap.Add("PickedGemNum", dropItemsManager.CollectedGems.ToString());	
                }
                else {
                    awardCoins = PVP_WIN_AWARD_POINT + levelManager.PvpAwardPoint;
                    paramMap.Add("AwardCoinNum", awardCoins.ToString());	
                }

                if(dropItemsManager.PickedList.Count > 0) {
                    paramMap.Add("PickedItemIcons", dropItemsManager.GetPickedItemIcons(false));	
                }
            }
            else if(levelManager.playerWinLose == PlayerWinLose.Lose) {
                paramMap.Add("ResultTitle","Fail");
                paramMap.Add("SelectedHero", userProfile.IngameHeroKey);	

                if(userProfile.GameMode == GamePlayMode.PVE) {
                    paramMap.Add("PickedCoinNum", dropItemsManager.CollectedCoins.ToString());	
                }
                else {
                    awardCoins = PVP_LOSE_AWARD_POINT + levelManager.PvpAwardPoint;
                    paramMap.Add("AwardCoinNum", awardCoins.ToString());	
                }
                
            }
            else {
                // Any result other than Win or Lose lands here and uses the PVP draw formula
                // whatever the game mode.
                paramMap.Add("ResultTitle","Draw");
                paramMap.Add("SelectedHero", userProfile.IngameHeroKey);	

                awardCoins = PVP_DRAW_AWARD_POINT + unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Player);
                paramMap.Add("AwardCoinNum", awardCoins.ToString());	
            }
		
            // The popup is chosen by the numeric PopupType value used as its key; control resumes
            // in ResultPopupHandler.
            string popupKey = ((int)PopupType.Result).ToString();
            Definition popupDefinition = new Definition(popupKey);			
            popupDefinition.AttributeMap = paramMap;
            Manager.PopupManager.ShowPopup(ResultPopupHandler, popupDefinition);	
        }

        /// <summary>
        /// Confirm advances the FSM through sendEvent. FinishShow does all the rewarding and
        /// saving, so the profile changes when the popup finishes showing, not in OnEnter. Other
        /// responses are ignored.
        /// </summary>
        private void ResultPopupHandler(PopupResponse response) {
            switch(response) {
            case PopupResponse.Confirm:
                Fsm.Event(sendEvent);
                break;
            case PopupResponse.FinishShow:
                Debug.Log("StartSave");
	

                if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) {	
                    Manager.Audio.StopBackgroundMusic();
				
                    if(levelManager.playerWinLose != PlayerWinLose.Draw) {				

                        UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();

                        int currentDungeon = userProfile.CurrentDungeon;
                        int currentStage = userProfile.CurrentStage;								

                        // The event parameters form a flat list of alternating keys and values,
                        // e.g. "Hero", heroKey, "WinLose", "Win", "equipedArmy0", firstArmy. Only
                        // the first activated item is recorded.
                        List<string> flurryMapData = new List<string>();					
                        flurryMapData.Add("Hero");
                        flurryMapData.Add(Manager.UserProfileManager.GetSelectedHero());	
                        flurryMapData.Add("WinLose");
                        flurryMapData.Add(levelManager.PlayerWinLose.ToString());	

                        flurryMapData.Add(Manager.UserProfileManager.GetSelectedHero() + "WinLose");
                        flurryMapData.Add(levelManager.PlayerWinLose.ToString());	

                        for(int i = 0; i < userProfile.SelectedSummonArmy.Count; i++) {
                            flurryMapData.Add("equipedArmy" + i);
                            flurryMapData.Add(userProfile.SelectedSummonArmy[i]);
                        }

                        for(int i = 0; i < userProfile.SelectedSP.Count; i++) {
                            flurryMapData.Add("equipedSP" + i);
                            flurryMapData.Add(userProfile.SelectedSP[i]);
                        }

                        if(userProfile.ActivatedItem.Count > 0) {
                            flurryMapData.Add("usedItem");
                            flurryMapData.Add(userProfile.ActivatedItem[0]);
                        }
				
                        // Stages in the bonus dungeon are logged under a different event name that
                        // leaves out the dungeon number.
                        if(currentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE) {		
                            Debug.Log("log to flurry before advance progress : " + "[PVE] " + currentDungeon + "-" + currentStage + " End of stage ");	
                            Muneris.LogEventParams("[PVE] " + currentDungeon + "-" + currentStage + " End of stage ", flurryMapData.ToArray());	
                        }
                        else {		
                            Debug.Log("log to flurry before advance progress : " + "[PVE] bouns -" + currentStage + " End of stage ");
                            Muneris.LogEventParams("[PVE] bouns -" + currentStage + " End of stage ", flurryMapData.ToArray());	
                        }
                    }
				
                    // Only a PVE win advances progress, credits awardCoins and awardGems and saves
                    // picked items. A loss credits neither, but picked coins are saved for both
                    // outcomes.
                    if(levelManager.playerWinLose == PlayerWinLose.Win) {
                        Manager.Audio.SoundControl.PlaySFX(0, false);
                        Manager.UserProfileManager.GetSelectedProfile().Advance();
                        Manager.UserProfileManager.GetSelectedProfile().Coins += awardCoins;
                        Manager.UserProfileManager.GetSelectedProfile().Gems += awardGems;

                        dropItemsManager.SavePickedItem();

                        Manager.AchManager.ProcessMapAchievemnt();
                    }
                    else {
                        Manager.Audio.SoundControl.PlaySFX(1, false);
                    }							
		
                    dropItemsManager.SavePickedCoins();
                }
                else {
                    // PVP credits whatever OnEnter computed for every outcome, so losses and draws
                    // also receive their consolation coins.
                    Manager.UserProfileManager.GetSelectedProfile().Coins += awardCoins;
                    Manager.UserProfileManager.GetSelectedProfile().Gems += awardGems;

                    if(levelManager.playerWinLose == PlayerWinLose.Win) {
                        Manager.DailyRewardManager.ProcessOneOffReward(DailyRewardManager.KEY_PVP_FIRST_WON);
                    }
                }
	
	
                // On a PVE win this reads the profile after Advance(). Outside the bonus dungeon
                // the whole profile is saved; inside it only the parts listed below are saved.
                if(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE) {	
                    Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
                }
                else {
                    UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
                    LevelDefinition levelDef = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
				
				
                    Preset armyPreset;
                    // The selected army is saved unless the level's "army" preset is Config or
                    // RandomSelect. A level with no "army" entry also saves it.
                    if(!levelDef.PresetType.TryGetValue("army", out armyPreset) || 
                        (armyPreset != Preset.Config && armyPreset != Preset.RandomSelect)) {
                        userProfile.SaveSelectedArmy();
                    }
				
                    userProfile.SaveUsedItem();
                    userProfile.SaveBeforeGameItemQty();
                    userProfile.SaveSlotItemKey();
                    userProfile.SaveInGameQty();
                    userProfile.SaveCoinsGem();
                }

                break;
            }		
        }

        public override void OnExit()
        {
        }
    }
}
