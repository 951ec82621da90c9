/*
 * Binds the skill buttons under the SkillControl object to the selected profile's special attacks
 * when the state is entered. The buttons are sorted so that index i takes SelectedSP[i] and is set
 * up with that definition and slot index. Buttons beyond the list are locked. In tutorial mode the
 * list is empty, so every skill button is locked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Game Logic - Main Game")]
    [Tooltip("Setup Skill UI")]
    public class SkillSetup : FsmStateAction
    {
        public bool tutorialMode = false;

        // Code that runs on entering the state.
        public override void OnEnter()
        {
            UserProfileManager userProfileManager = Manager.UserProfileManager;
            SpecialAttackConfiguration spConfig = Manager.SpConfig;

            UserProfile userProfile = userProfileManager.GetSelectedProfile();
            SkillButton[] skillButtons = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
            System.Array.Sort(skillButtons);

            List<string> spList;
            if(tutorialMode) {
                spList = new List<string>();
            }
            else {
                spList = userProfile.SelectedSP;
            }

            for(int i = 0; i < skillButtons.Length; i++) {
                if(i < spList.Count) {
                    Definition spDef = spConfig.GetDefinitionByInternalKey(spList[i]);
                    skillButtons[i].SetupButton(spDef, i);
                }
                else {
                    skillButtons[i].LockButton();
                }
            }

            Debug.Log("Finish load SkillSetup ");
        }
    }
}
