/*
 * Builds a creature upgrade tab. On Start it creates one UpgradeCreatureButton per unit key in the
 * selected profile's army levels, sets each up at its saved level and routes its not-enough-cash
 * event here, then hides the panel without animation. Showing the panel reactivates and refreshes
 * every button, so prices and locks reflect the current profile. A cash shortfall opens the shop
 * for gems or the transfer popup otherwise, and closing either refreshes the current tab.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeCreature : UITabController
{
	[SerializeField]
	private UITable addTarget;
	
	[SerializeField]
	private UITabHost tabHost;
	
	public GameObject upgradeCreatureItem;
	
	private List<UpgradeButton> upgradeButtonList;
	
	public void Start()
	{   
		UIPanel ownerPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager profileMgr = Manager.UserProfileManager;
		
		upgradeButtonList = new List<UpgradeButton>();

		// Iterating a copy keeps the loop valid even if setting up a button changes the profile's
		// own dictionary.
		Dictionary<string, ObjectLevelDefinition> tmpList = new Dictionary<string, ObjectLevelDefinition>(profileMgr.GetSelectedProfile().AllArmyLevel);
		foreach(KeyValuePair<string, ObjectLevelDefinition> kvp in tmpList)
		{
			Configuration config = Manager.ArmyUnitConfig;
			
			// Keys that are not army unit keys only switch config to the environment configuration
			// and get no button.
			if(!Manager.ArmyUnitConfig.IsUnitKey(kvp.Key) )
			{
				config = Manager.EnvUnitConfig;
			}
			else
			{
				Definition unitDef =  config.GetDefinitionByInternalKey(kvp.Key);

				GameObject go = (GameObject)GameObject.Instantiate(upgradeCreatureItem);
				
				go.transform.parent = addTarget.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				
				UpgradeCreatureButton ubtn = go.GetComponentInChildren<UpgradeCreatureButton>();
				
				// The saved level number is parsed to an integer here, so a non-numeric LevelNum
				// throws.
				ubtn.SetupButton(ownerPanel, PurchaseType.Unit, config, unitDef, int.Parse(kvp.Value.LevelNum));
				ubtn.OnNotEnoughCash = new UpgradeButton.PurchaseHandler(OnNotEnoughCash);
				
				upgradeButtonList.Add(ubtn);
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
		
		if(show)
		{						
			for(int i = 0; i < upgradeButtonList.Count; i++)
			{
				// Each button sits under its own parent object, which is what gets shown or
				// hidden.
				upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(true);
				upgradeButtonList[i].RefreshButton();
			}			
		}
		else
		{   
			for(int i = 0; i < upgradeButtonList.Count; i++)
			{
				upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(false);
			}	
		}
		
		addTarget.Reposition();
	}
	
	public void OnNotEnoughCash(BuyUnit uType)
	{
		if(uType == BuyUnit.Gems)
		{
			Manager.PopupManager.ShowPopup(PopupType.Shop, new PopupController.PopupHandler(OnShopPopupClose), null, null);
		}
		else
		{
			Manager.PopupManager.ShowPopup(PopupType.Transfer, new PopupController.PopupHandler(OnShopPopupClose), null, null);
		}		
	}
	
	//result of shop popup
	public void OnShopPopupClose(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			if(tabHost != null)
			{
				tabHost.RefreshCurrentTab();
			}
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			if(tabHost != null)
			{
				tabHost.RefreshCurrentTab();
			}
			break;
		}		
	}
}
