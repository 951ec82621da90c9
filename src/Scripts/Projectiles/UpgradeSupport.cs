using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// this is the top layer of upgrade system. it can bring all the functions of the upgrade system
/// </summary>
/// <seealso cref="UITabController"/>
public class UpgradeSupport : UITabController 
{
	public GameObject upgradeCreatureItem;

	public GameObject upgradeSupportItem;

	[SerializeField] private UITable addTarget = null;

	[SerializeField] private UITabHost tabHost;

	List<UpgradeButton> upgradeButtonList;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public void Start () 
	{	 UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		 UserProfileManager userProfileMgr = Manager.UserProfileManager;

		 upgradeButtonList = new List<UpgradeButton>();

		 GameObject buttonControl = (GameObject) Instantiate(upgradeCreatureItem);
		 // Each item is parented under the table with scale and position reset, so Reposition can
		 // lay it out.
		 buttonControl.transform.parent = addTarget.transform;
		 buttonControl.transform.localScale = Vector3.one;
		 buttonControl.transform.localPosition = Vector3.zero;

		 Definition def;

		 // setup upgradebutton
		 UpgradeButton upgradeButton = buttonControl.GetComponentInChildren<UpgradeCreatureButton>();
		 // The base comes first and the mp generator second. Both appear before the other entries.
		 def = Manager.EnvUnitConfig.BaseDef;
		 ObjectLevelDefinition currLevel = userProfileMgr.GetSelectedProfile().GetCurrectLevel(Manager.EnvUnitConfig, def.Key);
		 upgradeButton.SetupButton(panel, PurchaseType.Base, Manager.EnvUnitConfig, def, int.Parse(currLevel.LevelNum));
		 upgradeButton.OnNotEnoughCash += OnNotEnoughCash;
		 upgradeButtonList.Add(upgradeButton);

		 // setup mp generator
		 ObjectLevelDefinition currSupportLevel = userProfileMgr.GetSelectedProfile().AllSupportLevel["mpGeneratorLevel"];
		 def = Manager.GameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
		 buttonControl = (GameObject) Instantiate(upgradeSupportItem);
		 buttonControl.transform.parent = addTarget.transform;
		 buttonControl.transform.localScale = Vector3.one;
		 buttonControl.transform.localPosition = Vector3.zero;
		 upgradeButton = buttonControl.GetComponentInChildren<UpgradeSupportButton>();
		 upgradeButton.SetupButton(panel, PurchaseType.Support, Manager.GameConfig, def, int.Parse(currSupportLevel.LevelNum));
		 upgradeButton.OnNotEnoughCash += OnNotEnoughCash;
		 upgradeButtonList.Add(upgradeButton);

		 // setup Creature
		 Dictionary<string, ObjectLevelDefinition> tmp_ArmyLevel = new Dictionary<string, ObjectLevelDefinition>(userProfileMgr.GetSelectedProfile().AllArmyLevel);

		 List<Definition> list = Manager.EnvUnitConfig.EnvUnitList.ArrayToList();
		 for (int i=0; i<list.Count; i++)
		 {
			// Every unit in EnvUnitList needs an entry, or the lookup throws. An item not bought
			// yet passes -1.
			int cur_level = int.Parse(tmp_ArmyLevel[list[i].Key].LevelNum);
			buttonControl = (GameObject) Instantiate(upgradeCreatureItem);
			buttonControl.transform.parent = addTarget.transform;
			buttonControl.transform.localScale = Vector3.one;
			buttonControl.transform.localPosition = Vector3.zero;
			upgradeButton = buttonControl.GetComponentInChildren<UpgradeCreatureButton>();
			upgradeButton.SetupButton(panel, PurchaseType.Unit, Manager.EnvUnitConfig, list[i], cur_level);
			upgradeButton.OnNotEnoughCash += OnNotEnoughCash;
			upgradeButtonList.Add(upgradeButton);
		 }
		 
		 // setup support
		 Dictionary<string, ObjectLevelDefinition> tmp_SupportLevel = new Dictionary<string, ObjectLevelDefinition>(userProfileMgr.GetSelectedProfile().AllSupportLevel);

		 // Button order follows Dictionary enumeration order, which Dictionary does not define.
		 foreach (KeyValuePair<string, ObjectLevelDefinition> kvp in tmp_SupportLevel)
		 {
			// skip the mpGeneratorLevel cause we already setup at begining
			if (kvp.Key == "mpGeneratorLevel") 
			{
				// Skipped because the mp generator was already added above, which avoids a
				// duplicate button.
				continue;
			}
			Configuration config = Manager.GameConfig;

			// Each support key must exist in GameConfig.
			def = config.GetDefinitionByInternalKey(kvp.Key);

			buttonControl = ( GameObject) Instantiate(upgradeSupportItem);
			buttonControl.transform.parent = addTarget.transform;
			buttonControl.transform.localScale = Vector3.one;
			buttonControl.transform.localPosition = Vector3.zero;
			upgradeButton = buttonControl.GetComponentInChildren<UpgradeSupportButton>();
			upgradeButton.SetupButton(panel, PurchaseType.Support, config, def, int.Parse (kvp.Value.LevelNum));
			upgradeButton.OnNotEnoughCash += OnNotEnoughCash;
			upgradeButtonList.Add(upgradeButton);
		 }
		  
		 // Lays out the table once all children exist.
		 addTarget.Reposition();

		 // hide the panel by default
		 ShowPanel(false, false);
	} // end Start()

	/// <summary>
	/// Shows the panel.
	/// </summary>
	/// <param name="show">if set to <c>true</c> [show].</param>
	public override void ShowPanel(bool show) 
	{
		// The one-argument form always animates.
		ShowPanel(show, true);
	}

	/// <summary>
	/// Shows the panel.
	/// </summary>
	/// <param name="show">if set to <c>true</c> [show].</param>
	/// <param name="playAnimation">if set to <c>true</c> [play animation].</param>
	public override void ShowPanel(bool show, bool playAnimation) 
	{
		base.ShowPanel(show, playAnimation);
		if (show)
		{
			for (int i=0; i<upgradeButtonList.Count; i++)
			{
				// Toggles the instantiated item root. Refreshing on show makes prices and levels
				// match the current profile.
				upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(true);
				upgradeButtonList[i].RefreshButton();
			}
		}
		else
		{
			for (int i=0; i<upgradeButtonList.Count; i++)
			{
				upgradeButtonList[i].transform.parent.gameObject.SetActiveRecursively(false);
			}
		}

		// Re-lays out the table because the active children changed.
		addTarget.Reposition();
	}

	/// <summary>
	/// Called when [not enough cash].
	/// </summary>
	/// <param name="uType">Type of the u.</param>
	public void OnNotEnoughCash(BuyUnit uType) 
	{
		// if gems not enough, show shop panel
		if (uType == BuyUnit.Gems)
		{
			Manager.PopupManager.ShowPopup(PopupType.Shop, OnShopPopupClose, null, null);
		}
		// if coins not enough, show transfer panel
		else
		{
			Manager.PopupManager.ShowPopup(PopupType.Transfer, OnShopPopupClose, null, null);
		}
	}

	/// <summary>
	/// Called when [shop popup close].
	/// </summary>
	/// <param name="response">The response.</param>
	public void OnShopPopupClose(PopupResponse response)
	{
		switch (response)
		{
			// Confirm and Close both refresh the current tab. Cancel leaves it as it is.
			case PopupResponse.Confirm:
				// if did buy something, then reload current tab
		 		if (tabHost != null)
				 {
					// re-setup current settings
					tabHost.RefreshCurrentTab();
				 }
				 break;
			case PopupResponse.Cancel:
				 break;
			case PopupResponse.Close:
				 // if did buy something, then reload current tab
		 		if (tabHost != null)
				 {
					// re-setup current settings
					tabHost.RefreshCurrentTab();
				 }
				 break;
		}
	}
}
