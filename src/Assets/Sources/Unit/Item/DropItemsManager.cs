using System;
using System.Collections.Generic;
using UnityEngine;

public class DropItemsManager : MonoBehaviour
{
	public const string RESOURCE_ITEM_DIR = "Prefabs/Items/";
	private const float DROP_POSITION_Y = 0.08f;
	private const float DROP_POSITION_Z = -2f;

	//the chance that a dead enemy drops one of the items that have a resourceName
	[SerializeField] private float dropRate = 0.5f;

	private int collectedCoins;
	private int collectedGems;
	private List<Definition> pickedList = new List<Definition>();
	private List<Definition> dropList;

	public int CollectedCoins{
		get{return collectedCoins;}
	}

	public int CollectedGems{
		get{return collectedGems;}
	}

	public List<Definition> PickedList{
		get{return pickedList;}
	}

	public void Awake ()
	{
		dropList = new List<Definition>();
		foreach(Definition itemDef in Manager.ItemConfig.GetItemList()){
			if(itemDef.AttributeMap[ItemConfiguration.KEY_ITEM_RESOURCE_NAME] != null){
				dropList.Add(itemDef);
			}
		}
	}

	//unitDeadEvent handler: the dead unit may leave an item where it fell
	public void DropItem(object sender){
		if(dropList.Count == 0 || UnityEngine.Random.value >= dropRate){
			return;
		}
		Definition itemDef = dropList[UnityEngine.Random.Range(0, dropList.Count)];
		LoadItem(itemDef).transform.position = new Vector3(((Unit)sender).transform.parent.position.x, DROP_POSITION_Y, DROP_POSITION_Z);
	}

	//an item lying on the ground, with the item class its definition names
	public GameObject LoadItem(Definition itemDef){
		GameObject itemObj = (GameObject)Instantiate(Resources.Load(RESOURCE_ITEM_DIR + itemDef.GetAttributeValue(ItemConfiguration.KEY_ITEM_RESOURCE_NAME), typeof(GameObject)));
		Item item = (Item)itemObj.AddComponent(Type.GetType(itemDef.GetAttributeValue("itemClass")));
		item.ItemDef = itemDef;
		item.SetAppearTime(float.Parse(itemDef.GetAttributeValue(ItemConfiguration.KEY_ITEM_APPEAR_DURATION)));
		item.itemPickEvent += ItemPicked;
		return itemObj;
	}

	//coins and gems count for the result, other items are kept to be saved on a win
	void ItemPicked(Item item){
		if(item.ItemDef.Key == ItemConfiguration.KEY_ITEM_COINS){
			collectedCoins += (int)item.AffectedValue;
		}
		else if(item.ItemDef.GetAttributeValue(ItemConfiguration.KEY_ITEM_TYPE) == ItemType.Currency.ToString()){
			collectedGems += (int)item.AffectedValue;
		}
		else{
			pickedList.Add(item.ItemDef);
		}
	}

	//the icons of the picked items, comma separated, each icon once if distinct
	public string GetPickedItemIcons(bool distinct){
		List<string> icons = new List<string>();
		foreach(Definition itemDef in pickedList){
			string icon = itemDef.GetAttributeValue("icon");
			if(!distinct || !icons.Contains(icon)){
				icons.Add(icon);
			}
		}
		return string.Join(",", icons.ToArray());
	}

	public void SavePickedItem(){
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		foreach(Definition itemDef in pickedList){
			int qty = 0;
			userProfile.InGameItemQty.TryGetValue(itemDef.Key, out qty);
			userProfile.InGameItemQty[itemDef.Key] = qty + 1;
		}
		pickedList.Clear();
		userProfile.SaveInGameQty();
	}

	public void SavePickedCoins(){
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		userProfile.Coins += collectedCoins;
		userProfile.Gems += collectedGems;
		collectedCoins = 0;
		collectedGems = 0;
		userProfile.SaveCoinsGem();
	}
}
