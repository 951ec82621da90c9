/*
 * Builds a horizontal row of Slot instances from a list of definitions, tracks how many of them
 * hold no definition, and relays each slot's click to one handler supplied by the caller. AddSlots
 * destroys and replaces the whole row; the other methods fill, clear, lock or read the slots
 * already in slotList.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotController : MonoBehaviour {
	private const float PANEL_WIDTH = 640;
	public Slot.ClickSlotHandler clickHandler;
	[SerializeField] private Transform slotGroup;
	[SerializeField] private Slot slotPrefab;
	
	public List<Slot> slotList; 
	/// <summary>
	/// Count of slots whose Def is null; AddSlots sets it, and AddToEmptySlot and ClearSlot keep it
	/// in step as slots fill and empty.
	/// </summary>
	public int emptySlotCount;
	
	// Use this for initialization
	void Start () {
		slotList = new List<Slot>();
	}
	
	public void AddSlots(List<Definition> defList, Slot.ClickSlotHandler clickDelegate)
	{
		this.clickHandler = clickDelegate;
		RemoveAllSlots();
		
		this.emptySlotCount = defList.Count;
		float slotCount = defList.Count;
		// Padding shrinks as slots are added so the row stays centred in 640 units: 2 slots give
		// paddingX 90 and width 230, placing them at x -115 and 115; 4 slots give 30 and 145, from
		// -217.5 to 217.5.
		float paddingX = 30 + (4 - slotCount) * 30;
		float panelWidth = (PANEL_WIDTH - paddingX*2) / slotCount;
		

		for(int index=0; index<slotCount; index++){
			Slot slot = Instantiate(slotPrefab) as Slot;
			slot.SetupSlot(defList[index], index, HandlerSlotClicked);
			if(slot.Def != null){
				this.emptySlotCount--;
			}
			Transform trans = slot.gameObject.transform;
			
			trans.parent = slotGroup;
			trans.localScale = Vector3.one;
			trans.localPosition = new Vector3( panelWidth * ( index + 0.5f ) - 320 + paddingX, 0, 0);
			slotList.Add(slot);
		}
	}
	
	public void RemoveAllSlots()
	{	
		foreach(Slot slotButton in slotList){
			Destroy(slotButton.gameObject);
		}
		slotList.Clear();
	}
	
	
	public void RemoveSlotsWithAnimation(){
		
	}
	
	private void RemoveSlotsAnimationEnd(){
		
	}

	public int FindEmptySlot(){
		foreach(Slot slot in slotList){
			if(slot.Def == null){
				return slot.slotId;
			} 
		}
		return -1;
	}
	
	public void LockAllCells(bool isLock){
		foreach(Slot slot in slotList){
			slot.LockSlot(isLock);
		}
	}
	
	public void ClearSlot(Slot target){
		if(target.ClearSlot()){
			this.emptySlotCount++;
		}
	}
	
	public bool AddToEmptySlot(Definition def){

		int targetSlotIndex = -1;
		foreach(Slot slot in slotList){
			if(slot.Def == def){
				return false;
			}
			if(slot.Def == null && targetSlotIndex == -1){
				targetSlotIndex = slot.slotId;
			}
		}
		if(targetSlotIndex != -1){
			// Indexes slotList by slotId, so slot ids must match list positions.
			slotList[targetSlotIndex].SetupSlot(def);
			this.emptySlotCount--;
			return true;
		}
		return false;
	}
	
	public List<string> GetSelectedSlotKeyList(){
		List<string> selectedKeyList = new List<string>();
		for(int i=0; i<slotList.Count; i++){
			if(slotList[i].Def != null){
				selectedKeyList.Add(slotList[i].Def.Key);
			}
		}
		return selectedKeyList;
	}
	
	private void HandlerSlotClicked(Slot sender)
	{
		if (clickHandler != null)
			clickHandler(sender);
	}
}
