/*
 * Fills the item slot buttons under the ItemControl object from the selected profile's saved slot
 * items when the state is entered. PVE reads slot list 0 and every other mode reads list 1. The
 * buttons are sorted first so slot i maps to button i. For example, with three saved keys and five
 * buttons, buttons 0 to 2 are set up from their item definitions and buttons 3 and 4 are locked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Game Logic - Main Game")]
    [Tooltip("Setup Item UI")]
    public class ItemSetup : FsmStateAction
    {
        public override void Reset()
        {
        }

        // Code that runs on entering the state.
        public override void OnEnter()
        {
            UserProfileManager userProfileManager = Manager.UserProfileManager;
            ItemConfiguration itemConfig = Manager.ItemConfig;

            SlotItemButton[] itemButtons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
            System.Array.Sort(itemButtons);

            UserProfile userProfile = userProfileManager.GetSelectedProfile();
            GamePlayMode mode = userProfile.GameMode;
            List<string> itemList = userProfile.SlotItemKey[mode == GamePlayMode.PVE ? 0 : 1];
            System.Array.Sort(itemButtons);

            for(int i = 0; i < itemButtons.Length; i++) {
                if(itemList.Count > i) { 
                    Definition itemDef = itemConfig.GetDefinitionByInternalKey(itemList[i]);
                    itemButtons[i].SetupButton(itemDef);
                }
                else {
                    itemButtons[i].LockButton();
                }
            }

            Debug.Log("Finish load ItemSetup ");
        }
    }
}
