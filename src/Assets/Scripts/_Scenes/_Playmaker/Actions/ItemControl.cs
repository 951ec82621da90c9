/*
 * Lets the player use slot items during a battle, with one cooldown shared by all slots and each
 * item's in-game quantity taken from the selected profile. Slot buttons call PressedItemButton,
 * and OnFixedUpdate ticks the cooldown and enables or disables the buttons on each step. In PVP
 * the host applies items directly and broadcasts them. A client asks the host and applies the item
 * only when the host's response says it is valid. Both directions arrive through the Photon custom
 * event handler, which is registered in OnEnter and removed in OnExit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory(ActionCategory.ScriptControl)]
	[Tooltip("Control a character.")]
	public class ItemControl : FsmStateAction
	{
        [RequiredField]
        [CheckForComponent(typeof(ItemManager))]
        [Tooltip("Item Manager")]
		public FsmOwnerDefault itemMgrObject;
		
		private UserProfile userProfile;
		private ItemManager itemManager;
		/// <summary>
		/// Cooldown in seconds shared by every item slot: using any item blocks all the buttons
		/// until the cooldown ticks back to zero.
		/// </summary>
		private float itemCoolDown;
        private float itemCoolDownLimit;

        private SlotItemButton[] itemButtons;

        /// <summary>
        /// Set on a PVP client after it sends a request, and cleared when a well-formed response
        /// arrives.
        /// </summary>
        private bool waitingResponse;

        public float ItemCoolDown {
            get {
                return this.itemCoolDown;
            }
            set {
                this.itemCoolDown = value;
            }
        }
		
		public override void Reset()
		{
			itemMgrObject = null;			
			itemCoolDown = 0;
		}
		
		public override void OnFixedUpdate()
		{
            // Clamped at zero, so the <= 0 test in ValidToUseItem passes once the 3-second limit
            // has elapsed. Inside FixedUpdate, Time.deltaTime returns the fixed step.
            itemCoolDown = Mathf.Max(itemCoolDown - Time.deltaTime, 0);

            UpdateItemButton();
		}

        private void UpdateItemButton() {
            // A button is enabled only while its fill animation is not running and its item is
            // usable. Otherwise presses are blocked and the button is disabled.
            List<SlotItemButton> availableItemButtons = new List<SlotItemButton>(itemButtons);
            for(int i = 0; i < availableItemButtons.Count; i++) {
                if(!availableItemButtons[i].FilledButton.filling && ValidToUseItem(itemButtons[i].ItemKey)) {
                    availableItemButtons[i].DisableButton(false);
                }
                else {
                    availableItemButtons[i].FilledButton.allowPress = false;
                    availableItemButtons[i].DisableButton(true);
                } 
            }
            
        }
		
		public override void OnEnter()
		{		
			GameObject gameObject = Fsm.GetOwnerDefaultTarget(itemMgrObject);
            itemManager = gameObject.GetComponent<ItemManager>();

			userProfile = Manager.UserProfileManager.GetSelectedProfile();
            itemCoolDownLimit = 3.0f;

            // Needs an object named ItemControl. The buttons are sorted so their order matches the
            // slot order that ItemSetup uses.
            itemButtons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
            System.Array.Sort(itemButtons);

            for(int i = 0; i < itemButtons.Length; i++) {
                itemButtons[i].ItemControl = this;
                itemButtons[i].FilledButton.AllowPress = false;
            }

            // Both handlers listen on the same event, and each filters by its own request or
            // response code. They are subscribed only in PVP and removed in OnExit under the same
            // mode check.
            if(userProfile.GameMode == GamePlayMode.PVP) {
                Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestUseItem;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseUseItem;
            }
        }       

        public override void OnExit()
		{
            for(int i = 0; i < itemButtons.Length; i++) {
                itemButtons[i].ItemControl = null;
                itemButtons[i].FilledButton.AllowPress = false;
                itemButtons[i].FilledButton.TriggerButton(false);
            }

            if(userProfile.GameMode == GamePlayMode.PVP) {
                Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestUseItem;
                Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseUseItem;
            }
        }

        public bool ValidToUseItem(string itemKey) {
            return itemCoolDown <= 0 && userProfile.InGameItemQty[itemKey] > 0;
        }

		/// <summary>
		/// Returns true when the item was handled locally. PVE uses the item directly. A PVP host
		/// uses it and, on success, broadcasts a request so the client applies it too. A PVP client
		/// only sends a request and returns false, leaving the effect to HandleResponseUseItem. A
		/// client already waiting for a response sends nothing, and the method still returns true.
		/// </summary>
		public bool PressedItemButton(string itemKey) {
            if(ValidToUseItem(itemKey)) {
                if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP) {
                    if(Manager.PhotonNetworkManager.IsHost()) {
                        if(UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender, EventSender.Host))) {
                            SendRequestUseItem(EventSender.Host, itemKey);
                        }
                    }
                    else {
                        if(!waitingResponse) {
                            SendRequestUseItem(EventSender.Client, itemKey);
                            waitingResponse = true;
                            return false;
                        }
                    }
                }
                else {
                    UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender, EventSender.Host));
                }

                return true;
            }

            return false;
		}

        public bool UseSlotItem(string itemKey) {
            return UseSlotItem(itemKey, new Hashtable());
        }

        /// <summary>
        /// On success this starts the shared cooldown; the hashtable passes the sender on to
        /// ItemManager.
        /// </summary>
        public bool UseSlotItem(string itemKey, Hashtable hashTable) {
            if(itemManager.UseSlotItem(itemKey, hashTable)) {
                itemCoolDown = itemCoolDownLimit;
                userProfile.InGameItemQty[itemKey] = Mathf.Max(0, userProfile.InGameItemQty[itemKey]--);					

                return true;
            }
            return false;
        }

        public void SendRequestUseItem(EventSender sender, string itemKey) {
            Hashtable requestData = new Hashtable();
            requestData.Add(ParamKeyBasic.Sender, sender);
            requestData.Add(ParamKeyUseItem.ItemKey, itemKey);
            Manager.RequestManager.SendRequestUseItem(requestData);
        }

        /// <summary>
        /// Runs on both peers. A client receiving the host's broadcast (Sender Host) just applies
        /// the effect. A host receiving a client's request applies it as Client and replies with
        /// ValidToUse.
        /// </summary>
        public void HandleRequestUseItem(byte eventCode, Hashtable evData) {
            if(!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.UseItem, evData)) {
                return;
            }

            if(!evData.Contains((int)ParamKeyBasic.Sender)
                || !evData.Contains((int)ParamKeyUseItem.ItemKey)) {
                Debug.Log("Require ParamKeyUseItem not found");
                return;
            }

            string itemKey = evData[(int)ParamKeyUseItem.ItemKey] as string;
            if(itemKey == null || !Manager.UserProfileManager.GetSelectedProfile().InGameItemQty.ContainsKey(itemKey)) {
                Debug.Log("Unknown item key in use item request");
                return;
            }

            bool valid = false;
            // The quantity is raised by one before ItemManager runs and taken back only if the use
            // fails.
            Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[itemKey]++;

            if((int)evData[(int)ParamKeyBasic.Sender] == (int)EventSender.Host) {
                valid = itemManager.UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender, EventSender.Host));
            }
            else {
                valid = itemManager.UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender, EventSender.Client));
                // The incoming table is reused for the reply, so the reply keeps the item key and
                // the rest of the request data.
                Hashtable responseData = evData;
                responseData[ParamKeyBasic.Sender] = EventSender.Host;
                responseData.Add(ParamKeyUseItem.ValidToUse, valid);
                Manager.ResponseManager.SendResponseUseItem(responseData);
            }

            if(!valid) {
                Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[itemKey]--;
            }
        }

        public void HandleResponseUseItem(byte eventCode, Hashtable evData) {
            if(!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.UseItem, evData)) {
                return;
            }

            if(!evData.Contains((int)ParamKeyBasic.Sender)
                || !evData.Contains((int)ParamKeyUseItem.ValidToUse)
                || !evData.Contains((int)ParamKeyUseItem.ItemKey)) {
                Debug.Log("Require ParamKeyUseItem not found");
                return;
            }

            // Cleared before the key check, so even a response for an unknown item lets the client
            // send another request.
            waitingResponse = false;
            string itemKey = evData[(int)ParamKeyUseItem.ItemKey] as string;
            if(itemKey == null || !userProfile.InGameItemQty.ContainsKey(itemKey)) {
                Debug.Log("Unknown item key in use item response");
                return;
            }
            bool valid = (bool)evData[(int)ParamKeyUseItem.ValidToUse];

            // A rejected use changes nothing locally apart from clearing waitingResponse.
            if(valid) {
                itemManager.UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender, EventSender.Client));
                // Each button with the matching key gets the cooldown fill across its whole group,
                // and its label shows the remaining quantity. At zero the button is disabled and
                // removed from the cooldown group.
                foreach(SlotItemButton itemButton in itemButtons) {
                    if(itemButton.ItemKey == itemKey) {
                        itemCoolDown = itemCoolDownLimit;
                        userProfile.InGameItemQty[itemKey] = Mathf.Max(0, userProfile.InGameItemQty[itemKey]--);
                        itemButton.FilledButton.TriggerGroupButton(true);
                        itemButton.FilledButton.SetGroupFillDuration(itemCoolDown);
                        
                        itemButton.FilledButton.Label.text = userProfile.InGameItemQty[itemKey].ToString();
                        if(userProfile.InGameItemQty[itemKey] <= 0) {
                            itemButton.DisableButton(true);
                            itemButton.FilledButton.RemoveButtonInCoolDownGroup(itemButton.FilledButton);
                        }
                    }
                }
            }
        }

	}
}
