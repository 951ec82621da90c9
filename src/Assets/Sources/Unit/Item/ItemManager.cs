/*
 * Handles a player's items during a level. Awake attaches an Item component of the class named by
 * each activated BeforeGame item's definition and uses one of its stock. RefreshItemDict then
 * groups the attached items by the game event they react to, and ItemEventListener triggers every
 * item in a group when that event arrives. UseSlotItem creates slot items on demand and uses stock
 * only when the effect succeeds, while TriggerItemEffect runs an effect without using any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : MonoBehaviour
{
	private ItemConfiguration itemConfig;
	/// <summary>
	/// Maps each game event to the items that fire on it; RefreshItemDict rebuilds it and leaves it
	/// empty in tutorial and PVP modes.
	/// </summary>
	private Dictionary<GameEventType, List<Item>> activitedItemDict;
	/// <summary>
	/// Refers to the profile's own in-game quantity dictionary, so the decrements in UseSlotItem
	/// change the profile's counts.
	/// </summary>
	private Dictionary<string,int> slotItemQty;
	private GameObject itemParentObject;
	private int collectedCoin;
	private UserProfile userProfile;
	private List<string> activitedBuffKeys;
	private bool tutorialMode;

	public int CollectedCoin{
		get{
			return collectedCoin;
		}
		set{collectedCoin = value;}
	}
	
	public List<string> ActivitedBuffKeys{
		get{return activitedBuffKeys;}
	}
	
	// Use this for initialization
	public void Awake ()
	{	
		tutorialMode = Manager.UserProfileManager.ActiveTutorial;
		itemConfig = Manager.ItemConfig;
		collectedCoin = 0;
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		activitedBuffKeys = new List<string>();
		
		// In tutorial mode the buff key BI01 is always reported as active.
		if(tutorialMode){
			activitedBuffKeys.Add("BI01");
		}
		//initiate activitedItem GameObject
		if(itemParentObject == null)
		{
			itemParentObject = GameObject.Find ("ActivitedItem");
			if(itemParentObject == null)
			{
				itemParentObject = new GameObject("ActivitedItem");
				itemParentObject.transform.parent = transform;
			}
			
		}
		slotItemQty = userProfile.InGameItemQty;
		
		// Any failure, such as an unknown item type or class, is logged and stops the loop; items
		// processed before it stay attached, and the quantities are not saved.
		try{
			List<string> itemKeys = userProfile.ActivatedItem;
			for(int i = 0; i < itemKeys.Count; i++){
				Definition itemDef = itemConfig.GetDefinitionByInternalKey(itemKeys[i]);
				string itemTypeStr = itemDef.GetAttributeValue("itemType");
				ItemType itemType = (ItemType)Enum.Parse(typeof(ItemType),itemTypeStr);
				if(itemType == ItemType.BeforeGame){	//check if the items are activated before game start
					string itemClass = string.Empty;
					if(itemDef.AttributeMap.ContainsKey("itemClass")){
						itemClass = (string)itemDef.AttributeMap["itemClass"];
					}
					
					// Type.GetType resolves the class named by the definition's itemClass
					// attribute.
					Item item = (Item)itemParentObject.AddComponent(Type.GetType(itemClass));
					item.ItemDef = itemDef;					
					userProfile.BeforeGameItemQty[itemDef.Key]--;
				}
			}	
			userProfile.SaveBeforeGameItemQty();

		}catch (Exception e){
			Debug.LogWarning("** EXCEPTION " + e.Message);
		}

		RefreshItemDict();
	}
	
	/// <summary>
	/// Each item's eventTime attribute must parse as a GameEventType. Every grouped item is also
	/// added to the buff keys and removed from the profile's activated list.
	/// </summary>
	public void RefreshItemDict(){
		activitedItemDict = new Dictionary<GameEventType, List<Item>>();
		
		if(tutorialMode || userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP){
			return;
		}
		Item[] itemComponents = itemParentObject.GetComponents<Item>();
		for(int i = 0; i < itemComponents.Length; i++){
			GameEventType eventType =  (GameEventType)Enum.Parse(typeof(GameEventType),itemComponents[i].ItemDef.GetAttributeValue("eventTime"));
			List<Item> activitedList = null;
			if(!activitedItemDict.TryGetValue(eventType, out activitedList)){
				//List doesn't exist, therefore create new List & add to dictionary
				activitedList = new List<Item>();
				activitedList.Add(itemComponents[i]);
				activitedItemDict.Add(eventType,activitedList);				
			}else{
				activitedList.Add(itemComponents[i]);
				activitedItemDict[eventType] = activitedList;
			}
			activitedBuffKeys.Add(itemComponents[i].ItemDef.Key);
			userProfile.ActivatedItem.Remove(itemComponents[i].ItemDef.Key);
		}
	}
	

	//if eventType class in activitedItemDict, trigger Items in dictionary
	public void ItemEventListener(GameEventType eventType, object sender, Hashtable args){
		// An exception from an item is logged, and the items after it in the list are skipped for
		// that event.
		try{
			List<Item> list = null;
			
			if(activitedItemDict.TryGetValue(eventType, out list)){
				foreach(Item item in list){
					item.TriggerEffect(eventType,args);
				}
			}
		}catch(Exception e){
			Debug.Log("** EXCEPTION " + e.Message + ", eventType : " + eventType);
		}
	}
	
	public bool UseSlotItem(string key){
		return UseSlotItem(key,new Hashtable());
	}
	
	/// <summary>
	/// Returns false without creating anything when the stock is 0, because 0 - 1 &lt; 0. Otherwise
	/// it attaches the item, and only a successful PlayerPressItem trigger uses one unit.
	/// </summary>
	public bool UseSlotItem(string key, Hashtable hashTable){
		Definition itemDef = itemConfig.GetDefinitionByInternalKey (key);
		Item item = null;
		if (slotItemQty [itemDef.Key] - 1 < 0) {
			return false;
		}
		string itemClass = string.Empty;
		if(itemDef.AttributeMap.ContainsKey("itemClass")){
			itemClass = (string)itemDef.AttributeMap["itemClass"];
		}

		item = (Item)itemParentObject.AddComponent(Type.GetType(itemClass));
		item.ItemDef = itemDef;
		
		if(item.TriggerEffect(GameEventType.PlayerPressItem,hashTable)){
			
			slotItemQty[itemDef.Key]--;
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// The class name defaults to the second underscore-separated part of the key, so key A_B gives
	/// class B, and itemClass overrides it when present; no quantity is checked or used.
	/// </summary>
	public bool TriggerItemEffect(string key){
		Debug.Log("TriggerItemEffect:" + key);
		Definition itemDef = itemConfig.GetDefinitionByInternalKey (key);
		Item item = null;
		string[] keyParts = key.Split('_');
		string itemClass = keyParts[1];
		if(itemDef.AttributeMap.ContainsKey("itemClass")){
			
			itemClass = (string)itemDef.AttributeMap["itemClass"];
	
		}
		item = (Item)itemParentObject.AddComponent(Type.GetType(itemClass));
		item.ItemDef = itemDef;
		
		if(item.TriggerEffect(GameEventType.PlayerPressItem,new Hashtable())){
			return true;
		}
		return false;
	}
}
