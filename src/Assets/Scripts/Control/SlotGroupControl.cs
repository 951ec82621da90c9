/*
 * Manages a fixed row of four slot buttons for a loadout screen with Skill, Ally and Item tabs,
 * keeping them in step with the matching selection list and the selected user profile. Start
 * creates the buttons and calls RefreshSlotGroup, which reads the profile for the current tab,
 * marks and locks the chosen list entries, and shows only as many buttons as the tab's slot limit.
 * AddToSlot and SlotButtonPress change the slots as entries are picked or removed, and SaveSlot
 * writes the filled slots' keys back to the profile. Every branch keys off the current tab panel's
 * name.
 */
using UnityEngine;
using System.Collections.Generic;


public class SlotGroupControl:MonoBehaviour{
	private const float PANEL_WIDTH = 880;
	public GameObject selectButtonObject;
	public SelectItem selectItem;
	public SelectAlly selectAlly;
	public SelectSkill selectSkill;
	
	[SerializeField]private UITabHost tabHost;
	private List<SlotButton> slotButtons;
	[SerializeField]private InfoPanel infoPanel;
	public InfoPanel InfoPanel {
		get {
			return infoPanel;
		}
		set {
			infoPanel = value;
		}
	}


	
	/// <summary>
	/// Number of buttons in use for the current tab; RefreshSlotGroup sets it, and AddToSlot and
	/// GetSelectedSlotKeyList only look at buttons below it.
	/// </summary>
	private int currentSlotLimit = 4;
	
	public void Start(){
		slotButtons = new List<SlotButton>();
		// Always four buttons; tabs with a lower limit hide the extras rather than destroy them.
		for(int i=0; i<4; i++){
			GameObject buttonObject = (GameObject)Instantiate(selectButtonObject);
			buttonObject.transform.parent = transform;
			buttonObject.transform.localScale = Vector3.one;
			SlotButton slotButton = buttonObject.GetComponentInChildren<SlotButton>();
			slotButton.pressHandler = this.SlotButtonPress;
			slotButtons.Add(slotButton);
		}
		RefreshSlotGroup();
	}
	

	public void RefreshSlotGroup(){

		infoPanel.showInfo(false);
		List<string> activedItemKeyList 	= new List<string>();
		Configuration config 				= Manager.SpConfig;
        UserProfile profile 				= Manager.UserProfileManager.GetSelectedProfile();
		
		// Selected keys are marked inSlot and locked in the list, and the whole list is locked
		// once the slots are full.
		if(tabHost.CurrentTab.Panel.name == "Skill"){
			this.currentSlotLimit = profile.SpSlotLimit;
			activedItemKeyList = profile.SelectedSP;
			config = Manager.SpConfig;
			foreach(string key in activedItemKeyList){
				SelectButton selectButton = selectSkill.GetSelectedItemByKey(key);
				selectButton.inSlot = true;
				selectButton.LockButton(true);
			}
			if(this.currentSlotLimit == activedItemKeyList.Count){
				selectSkill.LockAllButton(true);
			}
		}else if(tabHost.CurrentTab.Panel.name == "Ally"){
			this.currentSlotLimit = profile.SummonLimit;
			activedItemKeyList = profile.SelectedArmy;
			config = Manager.ArmyUnitConfig;
			foreach(string key in activedItemKeyList){
				SelectButton selectButton = selectAlly.GetSelectedItemByKey(key);
				selectButton.inSlot = true;
				selectButton.LockButton(true);
			}
			if(this.currentSlotLimit == activedItemKeyList.Count){
				selectAlly.LockAllButton(true);
			}
		}else if(tabHost.CurrentTab.Panel.name == "Item"){
			if(profile.GameMode == GamePlayMode.PVE){
				this.currentSlotLimit = 1;
				activedItemKeyList = profile.ActivatedItem;
			}else{
				// The first four entries are skipped as shared items and the rest fill the slots;
				// GetRange throws if the list holds fewer than four.
				List<string> itemList = profile.SlotItemKey[1];
				//shared item
				activedItemKeyList = itemList.GetRange(4, itemList.Count - 4);
				this.currentSlotLimit = 4;
			}
			
			config = Manager.ItemConfig;

			foreach(string key in activedItemKeyList){
				SelectButton selectButton = selectItem.GetSelectedItemByKey(key);
				selectButton.inSlot = true;
				selectButton.LockButton(true);
			}
			if(this.currentSlotLimit == activedItemKeyList.Count){
				selectItem.LockAllButton(true);
			}
		}
	
		
		// Centres the used buttons in 880 units: a limit of 1 gives paddingX 240 and one 400-wide
		// slot at x 0; a limit of 4 gives no padding and 220-wide slots from x -330 to 330.
		float paddingX = (4 - this.currentSlotLimit) * 80;
		float slotWidth = ( PANEL_WIDTH - paddingX * 2) / currentSlotLimit;
		for(int i=0; i<slotButtons.Count; i++){
			if(i<this.currentSlotLimit){
				slotButtons[i].transform.parent.localPosition = new Vector3( slotWidth * ( i + 0.5f ) - ( PANEL_WIDTH - paddingX * 2 ) / 2, 0, 0);
				slotButtons[i].transform.parent.gameObject.SetActiveRecursively(true);
				if(i<activedItemKeyList.Count){
					slotButtons[i].SetupButton(config, activedItemKeyList[i]);
				}else{
					slotButtons[i].SetupButton(null);
				}
			}else{
				slotButtons[i].transform.parent.localPosition = Vector3.zero;
				slotButtons[i].transform.parent.gameObject.SetActiveRecursively(false);
			}
		}

	}

	/// <summary>
	/// Returns false if the same Definition reference already sits in a slot or no slot is free;
	/// otherwise fills the first empty slot.
	/// </summary>
	public bool AddToSlot(Definition def){
		int emptySlotIndex 	= -1;
		int filledCount 	= 0;
		for(int i=0; i<this.currentSlotLimit; i++){
			if(slotButtons[i].Def == def){
				return false;
			}
			if(slotButtons[i].Def == null && emptySlotIndex == -1){
				emptySlotIndex = i;
			}else if(slotButtons[i].Def != null){
				filledCount++;
			}
		}
		// This add takes the last free slot, so the current tab's list is locked; with a limit of
		// 4 this happens when three slots are already filled.
		if(filledCount == this.currentSlotLimit - 1){
			if(tabHost.CurrentTab.Panel.name == "Item"){
				selectItem.LockAllButton(true);
			}else if(tabHost.CurrentTab.Panel.name == "Ally"){
				selectAlly.LockAllButton(true);
			}else if(tabHost.CurrentTab.Panel.name == "Skill"){
				selectSkill.LockAllButton(true);
			}
		}
		
		if(emptySlotIndex != -1){
			slotButtons[emptySlotIndex].SetupButton(def);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the Item tab forwards the press to its list's SlotButtonPress; on each tab a non-null
	/// Def then has its list entry's inSlot cleared and the list refreshed.
	/// </summary>
	public void SlotButtonPress(SlotButton slotButton){
		infoPanel.showInfo(false);
		if(tabHost.CurrentTab.Panel.name == "Item"){
			Debug.Log("SlotButtonPress " + slotButton);
			selectItem.SlotButtonPress(slotButton);
			if(slotButton.Def != null){
				selectItem.GetSelectedItemByKey(slotButton.Def.Key).inSlot = false;
				selectItem.Refresh();
			}
		}else if(tabHost.CurrentTab.Panel.name == "Ally"){
			if(slotButton.Def != null){
				selectAlly.GetSelectedItemByKey(slotButton.Def.Key).inSlot = false;
				selectAlly.Refresh();
			}
		}else if(tabHost.CurrentTab.Panel.name == "Skill"){
			if(slotButton.Def != null){
				selectSkill.GetSelectedItemByKey(slotButton.Def.Key).inSlot = false;
				selectSkill.Refresh();
			}
		}
	}
	
	public List<string> GetSelectedSlotKeyList(){
		List<string> selectedKeyList = new List<string>();
		for(int i=0; i<this.currentSlotLimit; i++){
			if(slotButtons[i].Def != null){
				selectedKeyList.Add(slotButtons[i].Def.Key);
			}
		}
		return selectedKeyList;
	}

	public void SaveSlot(){
		List<string> selectedKeyList 	= GetSelectedSlotKeyList();
		UserProfile profile 			= Manager.UserProfileManager.GetSelectedProfile();
		if(tabHost.CurrentTab.Panel.name == "Skill"){
			profile.SelectedSP = selectedKeyList;
			profile.SaveSelectedSP();
		}else if(tabHost.CurrentTab.Panel.name == "Ally"){
			profile.SelectedArmy = selectedKeyList;
			profile.SaveSelectedArmy();
		}else if(tabHost.CurrentTab.Panel.name == "Item"){

			if(profile.GameMode == GamePlayMode.PVE){
				profile.ActivatedItem = selectedKeyList;
				profile.SaveUsedItem();
			}else{
				// Non-PVE saves write the shared item keys from the item config first, then the
				// selected keys.
				List<string> itemKeyList = new List<string>();
				List<Definition> sharedItemList = Manager.ItemConfig.GetSharedInGameItemList().ArrayToList();
				for (int i = 0; i < sharedItemList.Count; i++) {
					itemKeyList.Add(sharedItemList[i].Key);
				}
				itemKeyList.AddRange(selectedKeyList);
				//shared item + base item
				profile.SlotItemKey[1] = itemKeyList;
				Manager.UserProfileManager.GetSelectedProfile().SaveSlotItemKey();
			}
		
		}
	}
}
