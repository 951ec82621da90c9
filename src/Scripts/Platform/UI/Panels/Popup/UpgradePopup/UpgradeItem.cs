/*
 * Fills the item tab of the upgrade popup. It builds the item list from the shared items and the
 * items for the current game mode, then adds the before-game items enabled for that mode. A button
 * is made only for items that have a quantity entry. It shows, hides and refreshes these buttons
 * and handles shortage popups the same way as the hero tab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpgradeItem : UITabController
{
	public GameObject	upgradeItem;
	
	[SerializeField] private UITable	addTarget;
	[SerializeField] private UITabHost	tabHost;
	
	private List<UpgradeButton> upgradeButtonList;
	
	public void Start()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager profileManager = Manager.UserProfileManager;
		UserProfile profile = profileManager.GetSelectedProfile();
		
		upgradeButtonList = new List<UpgradeButton>();
		
		/* Initialize Item Upgrade Button */
		Dictionary<string, int> itemQtyMap = new Dictionary<string, int>(profile.InGameItemQty);
		List<Definition> itemList;
		// Any mode other than PVE takes the PVP list.
		if (profile.GameMode == GamePlayMode.PVE)
		{
			itemList = Manager.ItemConfig.GetSharedInGameItemList().ArrayToList<Definition>();
			itemList.AddRange(Manager.ItemConfig.GetPVEInGameItemList().ArrayToList<Definition>());
		}
		else
		{
			itemList = Manager.ItemConfig.GetSharedInGameItemList().ArrayToList<Definition>();
			itemList.AddRange(Manager.ItemConfig.GetPVPInGameItemList().ArrayToList<Definition>());
		}
		
		for (int i = 0; i < Manager.ItemConfig.BeforeItemList.Count; i++)
		{
			Definition def = (Definition)Manager.ItemConfig.BeforeItemList[i];
			// A before-game item is included only when its attribute named after the mode (for
			// example "PVE") equals "1". An item with no entry for its key in BeforeGameItemQty
			// gets quantity 0.
			if ((string)def.AttributeMap[Enum.GetName(typeof(GamePlayMode), profile.GameMode)] == "1")
			{
				itemList.Add(def);
				int qty = 0;
				Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty.TryGetValue(def.Key, out qty);
				// Add throws if the key is already present, so a before-game item must not share a
				// key with an in-game item.
				itemQtyMap.Add(def.Key, qty);
			}
		}
		
		for (int i = 0; i < itemList.Count; i++)
		{
			// An in-game item without an entry in the profile's quantity map gets no button.
			if (itemQtyMap.ContainsKey(itemList[i].Key))
			{
				Configuration config = Manager.ItemConfig;
				GameObject itemObject	= (GameObject)GameObject.Instantiate(upgradeItem);
				itemObject.transform.parent = addTarget.transform;
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localPosition = Vector3.zero;
				
				UpgradeButton button = itemObject.GetComponentInChildren<UpgradeItemButton>();
				// The quantity is passed in the slot the other buttons use for the level.
				button.SetupButton(panel, PurchaseType.Item, config, itemList[i], itemQtyMap[itemList[i].Key]);
				button.OnNotEnoughCash 	= 	new UpgradeButton.PurchaseHandler(OnNotEnoughCash);
				
				upgradeButtonList.Add(button);
			}
		}
		
		addTarget.Reposition();
		
		ShowPanel(false, false);
	}
	
    public override void ShowPanel(bool show)
    {
        ShowPanel(show, true);
    }

    public override void ShowPanel(bool show, bool playAnimation)
    {
        base.ShowPanel(show, playAnimation);

        if (show)
		{
			// Expects upgradeButtonList to have been built in Start.
			for (int i = 0; i < upgradeButtonList.Count; i++)
			{
                upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(true);
                upgradeButtonList[i].RefreshButton();
			}
        }
		else
		{
			for (int i = 0; i < upgradeButtonList.Count; i++)
			{
                upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(false);
			}
		}
        
		addTarget.Reposition();
    }
	
	public void OnNotEnoughCash(BuyUnit uType)
	{
		if (uType == BuyUnit.Gems)
		{
			Manager.PopupManager.ShowPopup(PopupType.Shop, new PopupController.PopupHandler(OnShopPopupClose), null, null);
		}
		else
		{
			Manager.PopupManager.ShowPopup(PopupType.Transfer, new PopupController.PopupHandler(OnShopPopupClose), null, null);
		}
	}
	
	public void OnShopPopupClose(PopupResponse response)
	{
		switch (response)
		{
			case PopupResponse.Confirm :
				if (tabHost != null)
				{
					tabHost.RefreshCurrentTab();
				}
				break;
			
			case PopupResponse.Cancel :
			
				break;
			
			case PopupResponse.Close :
				if (tabHost != null)
				{
					tabHost.RefreshCurrentTab();
				}
				break;
		}
	}
}
