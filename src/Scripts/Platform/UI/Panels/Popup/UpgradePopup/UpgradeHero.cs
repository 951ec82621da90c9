/*
 * Fills the hero tab of the upgrade popup with one button for the selected main hero, then one for
 * each auto hero, then one for each special attack in the selected profile. Every button is a
 * prefab instance parented under a UITable. Each button reports a shortage of currency to
 * OnNotEnoughCash, which opens the shop or transfer popup and refreshes the tab when that popup
 * closes. ShowPanel activates and refreshes all the buttons or hides them, then lays out the table
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeHero : UITabController
{
	public GameObject upgardeHeroItem;
	public GameObject upgradeSPItem;
	
	[SerializeField] private UITable	addTarget;
	[SerializeField] private UITabHost	tabHost;
	
	private List<UpgradeButton> upgradeButtonList;
	
	public void Start()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager profileManager = Manager.UserProfileManager;
		
		// The list order is the display order: main hero, then auto heroes, then special attacks.
		upgradeButtonList = new List<UpgradeButton>();
		
		/* Initialize Main Hero Upgrade Button */
		GameObject itemObject	= (GameObject)GameObject.Instantiate(upgardeHeroItem);
		itemObject.transform.parent = addTarget.transform;
		itemObject.transform.localScale = Vector3.one;
		itemObject.transform.localPosition = Vector3.zero;
		
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(profileManager.GetSelectedHero());
		
		UpgradeButton button = itemObject.GetComponentInChildren<UpgradeHeroButton>();
		// The main hero uses the profile's HeroLevel. The other entries below parse their level
		// from LevelNum.
		button.SetupButton(panel, PurchaseType.Hero, Manager.ArmyUnitConfig, def, profileManager.GetSelectedProfile().HeroLevel);
		button.OnNotEnoughCash 	= 	new UpgradeButton.PurchaseHandler(OnNotEnoughCash);
		
		upgradeButtonList.Add(button);
		
		int count = 0;
		
		/* Initialize Auto Hero Upgrade Button */
		count = 0;
		// The loop iterates over a copy of the profile's dictionary, so the profile's own
		// dictionary can change during setup without breaking the enumeration.
		Dictionary<string, ObjectLevelDefinition> AllAutoKeys = new Dictionary<string, ObjectLevelDefinition>(profileManager.GetSelectedProfile().AllAutoHeroLevel);
		foreach (KeyValuePair<string, ObjectLevelDefinition> item in AllAutoKeys)
		{
			Configuration config = Manager.ArmyUnitConfig;
			def	= config.GetDefinitionByInternalKey(item.Key);
			
			itemObject	= (GameObject)GameObject.Instantiate(upgardeHeroItem);
			itemObject.transform.parent = addTarget.transform;
			itemObject.transform.localScale = Vector3.one;
			itemObject.transform.localPosition = Vector3.zero;
			
			button = itemObject.GetComponentInChildren<UpgradeHeroButton>();
			button.SetupButton(panel, PurchaseType.AutoHero, config, def, int.Parse(item.Value.LevelNum));
			button.OnNotEnoughCash 	= 	new UpgradeButton.PurchaseHandler(OnNotEnoughCash);
			upgradeButtonList.Add(button);
			
			count++;
		}
		
		/* Initialize Special Attack Upgrade Button */
		count = 0;
		Dictionary<string, ObjectLevelDefinition> SPKeys = new Dictionary<string, ObjectLevelDefinition>(profileManager.GetSelectedProfile().SPLevel);
		foreach (KeyValuePair<string, ObjectLevelDefinition> item in SPKeys)
		{			
			Configuration config = Manager.SpConfig;
			def	= config.GetDefinitionByInternalKey(item.Key);
			
			itemObject	= (GameObject)GameObject.Instantiate(upgradeSPItem);
			itemObject.transform.parent = addTarget.transform;
			itemObject.transform.localScale = Vector3.one;
			itemObject.transform.localPosition = Vector3.zero;
			
			button = itemObject.GetComponentInChildren<UpgradeSPButton>();
			button.SetupButton(panel, PurchaseType.SpecialSkill, config, def, int.Parse(item.Value.LevelNum));
			button.OnNotEnoughCash 	= 	new UpgradeButton.PurchaseHandler(OnNotEnoughCash);
			upgradeButtonList.Add(button);
			
			count++;
		}
		
		addTarget.Reposition();
		
		// Hides the tab's content straight away, without animation, until the tab host shows it.
		GetComponent<UIButton>().UpdateColor(false, true);
		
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
			// The null check covers ShowPanel calls made before Start has built the list.
			if (upgradeButtonList != null)
			{
				for (int i = 0; i < upgradeButtonList.Count; i++)
				{
                    // The button's parent, the instantiated item root, is switched on before
                    // RefreshButton so the refreshed widgets are active.
                    upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(true);
                    upgradeButtonList[i].RefreshButton();
				}
			}
        }
		else if (upgradeButtonList != null)
		{
			for (int i = 0; i < upgradeButtonList.Count; i++)
			{
                upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(false);
			}
		}
        
		// Lays out the table again after items are shown or hidden.
		addTarget.Reposition();
    }
	
	public void OnNotEnoughCash(BuyUnit uType)
	{
		// A shortage in gems opens the shop popup. Any other currency opens the transfer popup.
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
		// Confirm and Close both refresh the current tab so that new balances appear. Cancel
		// leaves the tab as it is.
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
