/*
 * Drives one purchase or upgrade tile in an upgrade tab. SetupButton must run first, because
 * RefreshButton and the click handlers read the type, configuration, definition and tab host it
 * stores. RefreshButton recomputes price, currency, lock and max-level state from the definition,
 * the current level and the selected profile, and caches flags that the click path reads. A click
 * refreshes, then either opens a not-enough-cash warning or the upgrade popup. The warning's
 * confirmation goes to OnNotEnoughCash; the upgrade popup's confirm callback upgrades through the
 * UpgradeManager, refreshes the tab and logs an event.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Script to be attached to an upgrade button object.	
/// </summary>

public class UpgradeButton : MonoBehaviour
{
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
	
	/// <summary>
	/// Called with the currency of the price that could not be paid.
	/// </summary>
	public delegate void PurchaseHandler(BuyUnit uType);
	
	public PurchaseHandler OnNotEnoughCash;	
	
	/// <summary>
	/// Set on every RefreshButton; OnClick and ConfirmUpgrade read these cached values instead of
	/// recomputing them.
	/// </summary>
	protected bool notEnoughCash;
	protected bool isLocked;
	protected bool isMaxLevel;	
	
	private PurchaseType purType;
	
	private UpgradePopup upgradePopup;
	private UpgradeManager upgradeMgr;
	private BuyUnit buyUnit;
	
	protected Configuration config;
	protected Definition def;	
	/// <summary>
	/// -1 is treated as having no level row yet; items always start at 0.
	/// </summary>
	protected int currentLevel;	
	
	protected UITabHost tabHost;
	protected UIPanel buttonHolder;
	
	[SerializeField]
	protected UILabel buttonLabel;
	
	[SerializeField]
	protected UILabel levelLabel;
	
	[SerializeField]				
	protected UISprite buyUnitSprite;
	
	[SerializeField]
	protected UILabel buyAmountLabel;
				
	[SerializeField]	
	protected UISprite lockedIcon;
	
	[SerializeField]
	protected UILabel unlockMsg;
	
	[SerializeField]
	protected UISprite upgradeIcon;
	
	[SerializeField]
	protected UILabel upgradeTitle;
	
	[SerializeField]
	protected UIImageButton upgradeButton;
	
	[SerializeField]
	protected UILabel newLabel;
		
	public void Awake()
	{
		upgradeMgr = Manager.UpgradeManager;
	}
	
	public virtual void SetupButton(UIPanel buttonHolder, PurchaseType type, 
		Configuration config, Definition def, int currentLevel)
	{
		// Cached for ClickUpgrade, which refreshes the current tab after an upgrade.
		tabHost = NGUITools.FindInParents<UITabHost>(gameObject);
	
		this.buttonHolder = buttonHolder;
		purType = type;
		this.config = config;
		this.def = def;
		
		// skill - starts null
		if(purType == PurchaseType.Item)
		{
			// Items ignore the level passed in and start at 0.
			this.currentLevel = 0;
		}
		else
		{
			this.currentLevel = currentLevel;
		}
		
		// Names the parent object by enum name and key, e.g. type Unit with key K gives "Unit_K".
		transform.parent.name = type + "_" + def.Key;
		
		// auto unlock for spawn envs
		if(Manager.UpgradeManager.AutoUnlock(purType, config, def))
		{
			// When the manager auto-unlocks this definition, the level is reloaded from the number
			// now stored in the profile.
			this.currentLevel = int.Parse( Manager.UserProfileManager.GetSelectedProfile().GetCurrectLevel(config, def.Key).LevelNum );
		}
						
		RefreshButton();
	}
	
	public virtual void RefreshButton()
	{
		// Cleared first so each refresh derives the flags from current data only.
		notEnoughCash = false;
		isLocked = false;
		isMaxLevel = false;
		// Restores the normal price color, undoing any red set by an earlier refresh.
		buyAmountLabel.color = new Color(0.2578125f, 0.16015625f, 0.1015625f, 1.0f);
		
		Localization loc = Localization.instance;
		buttonLabel.text = loc.Get("txt_LevelUp");
		
		// Defaults come from the definition's unlock price; a missing currency gives "0", which
		// Enum.Parse reads as the BuyUnit value 0.
		string unit = def.AttributeMap[KEY_BUY_UNIT] == null ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		int amount = def.AttributeMap[KEY_UNLOCK_PRICE] == null ? 0 : int.Parse( def.AttributeMap[KEY_UNLOCK_PRICE].ToString() );
		
		ObjectLevelDefinition levelDef = config.GetSpecificLevel(def.Key, currentLevel);				
	
		
		
		// A real level row replaces the defaults with that level's currency and upgrade price; a
		// price of "Max" keeps the earlier amount and is handled as max level further down.
		if(levelDef != null && currentLevel != -1 && purType != PurchaseType.Item)
		{
			levelLabel.text = loc.Get("txt_Level") + " " + currentLevel;
						
			unit = levelDef.GetAttributeValue(KEY_BUY_UNIT);
						
			if(!levelDef.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max"))
			{
				amount = int.Parse( levelDef.GetAttributeValue(KEY_UPGRADE_PRICE) );
			}

		}
		else
		{
			// skill/item first time
			levelLabel.text = " "; // make sure fat finger message works
			buttonLabel.text = loc.Get("txt_Buy");
		}
		
		buyUnit = (BuyUnit) Enum.Parse(typeof(BuyUnit), unit);
		buyUnitSprite.enabled = true;
		buyUnitSprite.spriteName = buyUnit == BuyUnit.Coins ? "icon_gold" : "icon_gem";
		buyUnitSprite.MakePixelPerfect();
		buyAmountLabel.text = amount.ToString();
	
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		
		int selectedDungeon = profile.GetLastDungeon();
		int selectedStage = profile.GetLastStage(selectedDungeon);		
  	    int stageLevel = Manager.DungeonConfig.GetStageLevel(selectedDungeon , selectedStage);
		
		// Locked when the next unlock level exceeds the level of the last-played stage; e.g. next
		// unlock 6 on a level 4 stage shows the lock message with 6.
		if(Manager.UpgradeManager.NextUnlockLevel(purType, def) > stageLevel)
		{
			isLocked = true;				
						
			buyAmountLabel.text = loc.Get("txt_Lock");
			unlockMsg.enabled = true;
			
			int lockedLevel = Manager.UpgradeManager.NextUnlockLevel(purType, def);
			unlockMsg.text = string.Format(loc.Get("txt_LockMsg"), lockedLevel);
			
			levelLabel.enabled = false;
			buttonLabel.enabled = false;
			buyUnitSprite.enabled = false;
		}
		else
		{
			unlockMsg.enabled = false;
			levelLabel.enabled = true;
			buttonLabel.enabled = true;
			
			int notificationLevel = profile.UnlockNotificationLevel;
			
			// Marked new only when the unlock level equals the stage level and that level is not
			// 1, the same levels for which UnlockWatcher shows a popup.
			if(stageLevel != 1 && def.AttributeMap[KEY_UNLOCK_LEVEL] != null && int.Parse( def.GetAttributeValue(KEY_UNLOCK_LEVEL) ) == stageLevel)
			{
				newLabel.enabled = true;
			}
			else
			{
				newLabel.enabled = false;
			}
		}		
		
		lockedIcon.enabled = isLocked;
		
		// Max when the current level exceeds the number of level rows or the level row's price
		// reads "Max"; e.g. 3 rows and level 4 counts as max.
		if(def.LevelArray.Count < currentLevel || (levelDef != null && levelDef.LevelNum != "-1" && levelDef.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max")) ) 
		{
			isMaxLevel = true;
			
			buyAmountLabel.text = loc.Get("txt_Max");
			buttonLabel.text = loc.Get("txt_MaxLevel");
			buyUnitSprite.enabled = false;
		}
		
		upgradeIcon.spriteName = (string)def.AttributeMap["icon"];
		upgradeTitle.text = loc.Get(def.GetAttributeValue("name"));
		
		// Compares against the balance of the price's currency: coins for Coins, gems for any
		// other unit.
		int cashAmount = buyUnit == BuyUnit.Coins ? profile.Coins : profile.Gems;
								
		// notEnoughCash is set even for locked or max buttons; only the red color depends on those
		// flags.
		if(cashAmount < amount)
		{
			notEnoughCash = true;			
			
			if(!isMaxLevel && !isLocked)
			{
				buyAmountLabel.color = Color.red;
			}
		}
	}
	
	private void OnClick()
	{
		// Refreshing first makes the flags match the current balance and stage before a path is
		// chosen.
		RefreshButton();
		
		if(!isLocked && !isMaxLevel)
		{
			// A shortfall opens a warning whose confirmation is forwarded to OnNotEnoughCash.
			if(notEnoughCash && !isMaxLevel)
			{
				Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
				ShowWarningPopup();
			}
			else
			{
				Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
				// Kept so ConfirmUpgrade can set SkipAnimation on this popup.
				upgradePopup = (UpgradePopup)Manager.PopupManager.ShowPopup(PopupType.Upgrade, new PopupController.PopupHandler(ConfirmUpgrade), config, def);		
			}					
		}
	}
	
	public virtual void OnClickIcon()
	{		
		Localization loc = Localization.instance;
		
		Hashtable attMap = new Hashtable();
		attMap.Add("Image", def.AttributeMap["icon"]);
		attMap.Add("ImagePosition", "4,65");
		attMap.Add("ImageBGPosition", "0,65");
		attMap.Add("ImageScale", "112,112");
		attMap.Add("Message", loc.Get((string)def.AttributeMap["Description"]));
		attMap.Add("MessagePosition", "0,-120");
		attMap.Add("MessageLineWidth", "460");		
		
		// The language at index 6 of the localization list gets a message scale of 18 instead of
		// 20.
		if(Localization.instance.currentLanguage == Localization.instance.languages[6].name)
		{
			attMap.Add("MessageScale", "18,18");
		}
		else
		{
			attMap.Add("MessageScale", "20,20");	
		}
		
		attMap.Add("Title", loc.Get((string)def.AttributeMap["name"]));
		attMap.Add("TitlePosition", "0,0");
		attMap.Add("OKButtonVisible", "False");
		attMap.Add("CancelButtonVisible", "False");		
		
		string typeKey = ((int)PopupType.Massage).ToString();
		Definition msgDef = new Definition(typeKey);
		msgDef.AttributeMap = attMap;
						
		Manager.PopupManager.ShowPopup(null, msgDef);
		
		Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
	}
	
	public virtual void ClickUpgrade()
	{		
		// Read before the upgrade so the log can record old and new level, e.g. "3>4".
		int lastLevel = int.Parse(Manager.UserProfileManager.GetSelectedProfile().GetCurrectLevel(config, def.Key).LevelNum);
				
		// notEnoughCash check not required for market (extra fail safe)
		if(upgradeMgr.Upgrade(purType, config, def.Key))
		{
			// Reached only when the manager reports success; on failure the level, tab and log are
			// left as they were.
			if(purType == PurchaseType.Unit)
			{
				Manager.M2Wrapper.CompleteAction("1stUpgradeHero");
			}
			
			currentLevel = int.Parse(Manager.UserProfileManager.GetSelectedProfile().GetCurrectLevel(config, def.Key).LevelNum);
			
			// Depends on SetupButton having found a tab host.
			tabHost.CurrentTab.RefreshTab(false);
			
			Manager.Audio.SoundControl.PlaySFX(0);
					
			Muneris.LogEventParams(
				"[" + Manager.UserProfileManager.GetSelectedProfile().GameMode + "] Upgrade " + System.Enum.GetName(typeof(PurchaseType), purType),
				"ID", def.Key,
				"ToLevel", def.Key + ":" + currentLevel,
				def.Key, lastLevel + ">" + currentLevel
				);
		}										
	}
	
	//result of warning popup
	private void ConfirmUpgrade(PopupResponse response)
	{   
		switch(response)
		{
		case PopupResponse.Confirm:
			// Uses the flag from the refresh done on click; if still short, a message popup is
			// shown instead of the upgrade.
			if(notEnoughCash)
			{
				upgradePopup.SkipAnimation = true;
				
				Hashtable attMap = new Hashtable();
				
				if(buyUnit == BuyUnit.Gems)
				{
					attMap.Add("Title", Localization.instance.Get("txt_NotEnoughGemsTitle"));
					attMap.Add("Message", Localization.instance.Get("txt_NotEnoughGemsMsg"));
				}
				else
				{
					attMap.Add("Title", Localization.instance.Get("txt_NotEnoughCoinTitle"));
					attMap.Add("Message", Localization.instance.Get("txt_NotEnoughCoinMsg"));
				}

				attMap.Add("OKButtonVisible", "False");
				attMap.Add("CancelButtonVisible", "False");
				attMap.Add("PopupIcon", "icon_caution");	
				
				string typeKey = ((int)PopupType.Massage).ToString();
				Definition msgDef = new Definition(typeKey);
				msgDef.AttributeMap = attMap;
				
				Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(OnNotEnoughPopupClose), msgDef);
			}
			else
			{
				ClickUpgrade();	
			}
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
		}
	}
	
	//result of notenough cash
	public void OnNotEnoughPopupClose(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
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
	
	private void ShowWarningPopup()
	{
		Localization loc = Localization.instance;
		
		Hashtable attMap = new Hashtable();
		
		// Picks the text by the sprite RefreshButton set: the gold icon means coins, anything else
		// gems.
		if(buyUnitSprite.spriteName == "icon_gold")
		{
			attMap.Add("Title", loc.Get("txt_NotEnoughCoinTitle"));
			attMap.Add("Message", loc.Get("txt_NotEnoughCoinMsg"));
		}
		else
		{
			attMap.Add("Title", loc.Get("txt_NotEnoughGemsTitle"));
			attMap.Add("Message", loc.Get("txt_NotEnoughGemsMsg"));
		}
		
		attMap.Add("PopupIcon", "icon_caution");			
		attMap.Add("OKButtonLabel", " ");
		attMap.Add("CancelButtonVisible", "False");
		
		string typeKey = ((int)PopupType.Massage).ToString();
		Definition msgDef = new Definition(typeKey);
		msgDef.AttributeMap = attMap;
						
		Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(OnWarningPopupClose), msgDef);
	}
	
	/// <summary>
	/// result of message popup
	/// </summary>
	/// <param name="response">
	/// A <see cref="PopupResponse"/>
	/// </param>   
	public void OnWarningPopupClose(PopupResponse response)
	{
		// Only confirmation forwards the currency; other responses just close the warning.
		if(response == PopupResponse.Confirm)
		{
			if(OnNotEnoughCash != null)
			{
				OnNotEnoughCash.Invoke(buyUnit);
			}
		}
	}
}
