/*
 * Item button used in the item tab. It shows a buy price and the quantity owned instead of a
 * level. RefreshButton reads the price and currency from the item definition, reads the owned
 * quantity from the profile, and marks the price red when the player cannot afford it.
 * ClickUpgrade attempts the purchase, refreshes the current tab on success, and closes the last
 * panel.
 */
using System;
using UnityEngine;

public class UpgradeItemButton : UpgradeButton
{
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
	
	int qty;
	public UILabel qtyText;
	
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int qty)
	{
		// Stores the quantity before the base setup runs.
		this.qty = qty;
		
		base.SetupButton(buttonOwner, type, config, def, qty);
	}
	
	public override void RefreshButton()
	{
		base.RefreshButton();
		
		// After the base refresh, this resets the max-level flag, sets the label to "txt_Buy" and
		// hides the level label, because items are bought rather than levelled.
		isMaxLevel = false;
		
		buttonLabel.text = Localization.instance.Get("txt_Buy");
		levelLabel.enabled = false;
		
		// A missing "buyUnit" gives "0", which Enum.Parse reads as the enum value 0. A missing
		// price gives 0.
		string buyUnitName = def.AttributeMap[KEY_BUY_UNIT]==null ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		int buyPrice = def.AttributeMap[KEY_UPGRADE_PRICE]==null ? 0 : int.Parse(def.AttributeMap[KEY_UPGRADE_PRICE].ToString());
		BuyUnit buyUnit = (BuyUnit)Enum.Parse(typeof(BuyUnit), buyUnitName);

		buyUnitSprite.enabled = true;
		buyUnitSprite.spriteName = buyUnit==BuyUnit.Coins ? "icon_gold" : "icon_gem";
		buyAmountLabel.text = buyPrice.ToString();
		
		// The live quantity comes from the profile: the in-game map first, otherwise the
		// before-game map. TryGetValue sets qty to 0 when neither map has the key.
		if (Manager.UserProfileManager.GetSelectedProfile().InGameItemQty.ContainsKey(def.Key))
		{
			qty = Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[def.Key];
		}
		else
		{
			Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty.TryGetValue(def.Key, out qty);
		}
		
		qtyText.text = "x " + qty;
		
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int currentCash = buyUnit==BuyUnit.Coins ? profile.Coins : profile.Gems;
		// For example, a price of 50 with 30 coins sets notEnoughCash and turns the price red.
		if (currentCash < buyPrice)
		{
			notEnoughCash = true;
			buyAmountLabel.color = Color.red;
		}
	}
	
	public override void ClickUpgrade()
	{
		Debug.Log ("upgrade called");
		// On a successful purchase the current tab is refreshed. The last panel is closed whether
		// or not the purchase succeeds.
		if ( Manager.UpgradeManager.PurchaseItem(def.Key) )
		{
			tabHost.CurrentTab.RefreshTab(false);
		}
		
		Manager.PanelManager.CloseLastPanel();
	}
}
