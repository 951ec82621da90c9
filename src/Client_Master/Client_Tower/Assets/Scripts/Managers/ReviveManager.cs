/*
 * Offers a revive popup when a character dies outside PVP, paid with a revive potion or, lacking
 * one, with gems to buy a potion first. StartReviveProcess checks eligibility, builds a Definition
 * carrying the popup text, shows it through the popup manager and pauses the level.
 * PurchaseResponse and ReviveResponse handle the player's choice. A confirmed revive spends a
 * potion, and AddInvincibleBuff restores health, shields the hero and home portal and pushes
 * enemies back. After the player declines once, later deaths fail the revive without asking.
 */
using UnityEngine;
using System.Collections;

public class ReviveManager : MonoBehaviour 
{
	LevelManager levelManager;
	UnitManager unitManager;
	DropItemsManager dropItemManager;
	UserProfile userProfile;
	string reviveTargetName;
	string reviveItemKey = "RI01";
	/// <summary>
	/// True from the point a popup is about to be built until a response or failure path clears it;
	/// deaths in between are ignored.
	/// </summary>
	bool isReviving;
  	/// <summary>
  	/// Set when the player cancels or closes a revive popup and never cleared here, so it lasts for
  	/// this component's lifetime.
  	/// </summary>
  	bool isSkipRevive;
	
	public Character targetUnit;

	private void Start()
	{
		levelManager = GetComponent<LevelManager>();
		unitManager = GetComponent<UnitManager>();
		dropItemManager = GetComponent<DropItemsManager>();
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
	}

	public void StartReviveProcess(object sender)
	{
		Debug.Log("StartReviveProcess");
		if(isReviving || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			return;

		if(!(sender is Character) || sender == null)
			return;
		
		targetUnit = (Character)sender;

		if(isSkipRevive) {
			targetUnit.ProcessRevive(false);
			return;
		}

		isReviving = true;

		// Falls back to 5 gems unless the potion's definition has an upgradePrice attribute.
		int itemPrice = 5;
		Definition reviveItem = Manager.ItemConfig.GetDefinitionByInternalKey(reviveItemKey);
		if(reviveItem.AttributeMap["upgradePrice"] != null)
			itemPrice = int.Parse(reviveItem.GetAttributeValue("upgradePrice"));
		
		int reviveCount = 0;
		if(userProfile.InGameItemQty.ContainsKey(reviveItemKey))
			reviveCount = userProfile.InGameItemQty[reviveItemKey];
		
		// With no potion and too few gems no popup is offered and the revive fails at once.
		if(reviveCount == 0 && userProfile.Gems < itemPrice)
		{
			targetUnit.ProcessRevive(false);
			isReviving = false;
			return;
		}
		
		reviveTargetName = targetUnit.SummonName;
		
		Hashtable map = new Hashtable();
		Localization localize = Localization.instance;
		if(targetUnit == unitManager.SummonedHero) {
			Definition hero = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitManager.SummonedHero.HeroKey);
			map.Add("Title", string.Format(localize.Get("txt_ReviveHero"),  localize.Get(hero.GetAttributeValue("name"))));
		}
		else
			map.Add("Title", localize.Get("txt_RevivePortal"));
		map.Add("revivePotionQty", reviveCount.ToString());
		if(reviveCount > 0)
			map.Add("Message", string.Format(localize.Get("txt_ReviveMsg"), reviveCount));
		else
			map.Add("Message", string.Format(localize.Get("txt_ReviveNoItemMsg"), itemPrice));
		
		// The coin count goes into the map only when positive, the gem count whenever it is zero
		// or more.
		int pickedCoinNum = dropItemManager.CollectedCoins;
		if(pickedCoinNum > 0)
			map.Add("PickedCoinNum", pickedCoinNum.ToString());
		int pickedGemNum = dropItemManager.CollectedGems;
		if(pickedGemNum >= 0)
			map.Add("PickedGemNum", pickedGemNum.ToString());
		
		// The numeric PopupType.Revive value as text, which PopupManager.ShowPopup parses back
		// into the popup type.
		string flowKey = ((int)PopupType.Revive).ToString();
		Definition newDef = new Definition(flowKey);
		newDef.AttributeMap = map;
		PopupController popup;
		// Potion holders get ReviveResponse directly; others get PurchaseResponse, which continues
		// into the same confirm path after a successful purchase.
		if(reviveCount > 0)
			popup = Manager.PopupManager.ShowPopup(ReviveResponse, newDef);
		else
			popup = Manager.PopupManager.ShowPopup(PurchaseResponse, newDef);
		// Null when the popup manager is disabled, another popup's show has not finished, or no
		// Revive prefab is registered; the revive then fails instead of waiting.
		if(popup == null)
		{
			targetUnit.ProcessRevive(false);
			isReviving = false;
			return;
		}
		Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);
		if(!levelManager.isGamePaused())
			levelManager.PauseInGame();
	}
	
	private void PurchaseResponse(PopupResponse response)
	{
		Debug.Log("PurchaseResponse");
		switch(response)
		{
		case PopupResponse.Confirm:
			// After a successful purchase the potion is spent through ReviveResponse's confirm
			// branch, which decrements InGameItemQty.
			if(Manager.UpgradeManager.PurchaseItem(reviveItemKey)) {
				ReviveResponse(PopupResponse.Confirm);
			} else {
				if(targetUnit != null)
					targetUnit.ProcessRevive(false);
				Muneris.LogEventParams("[PVE] Purchase Revive Potion", "Choice", "Yes");
				isReviving = false;
				if(levelManager.isGamePaused())
					levelManager.PauseInGame();
			}
			break;
		// Cancel and Close act alike: later revives are skipped, this one fails, and a refusal is
		// logged.
		case PopupResponse.Cancel:
			isSkipRevive = true;
			if(targetUnit != null)
				targetUnit.ProcessRevive(false);
			Muneris.LogEventParams("[PVE] Purchase Revive Potion", "Choice", "NO");
			isReviving = false;
			if(levelManager.isGamePaused())
				levelManager.PauseInGame();
			break;
		case PopupResponse.Close:
			isSkipRevive = true;
			if(targetUnit != null)
				targetUnit.ProcessRevive(false);
			Muneris.LogEventParams("[PVE] Purchase Revive Potion", "Choice", "NO");
			isReviving = false;
			if(levelManager.isGamePaused())
				levelManager.PauseInGame();
			break;
		}
	}
	private void ReviveResponse(PopupResponse response)
	{
		Debug.Log("ReviveResponse");
		switch(response)
		{
		case PopupResponse.Confirm:
			isReviving = false;
			if(targetUnit == null)
			{
				if(levelManager.isGamePaused())
					levelManager.PauseInGame();
				if(targetUnit != null)
					targetUnit.ProcessRevive(false);
				return;
			}
			userProfile.InGameItemQty[reviveItemKey]--;
			userProfile.SaveInGameQty();
			AddInvincibleBuff();
			Muneris.LogEventParams("[PVE] Use Revive Potion", "Choice", "YES", "ReviveInStage", Manager.UserProfileManager.GetSelectedProfile().LevelProgress);
			break;
		case PopupResponse.Cancel:
			isReviving = false;
			if(targetUnit == null)
			{
				if(levelManager.isGamePaused())
					levelManager.PauseInGame();
				if(targetUnit != null)
					targetUnit.ProcessRevive(false);
				return;
			}
			isSkipRevive = true;
			if(targetUnit != null)
				targetUnit.ProcessRevive(false);
			Muneris.LogEventParams("[PVE] Use Revive Potion", "Choice", "NO");
			if(levelManager.isGamePaused())
				levelManager.PauseInGame();
			break;
		case PopupResponse.Close:
			isReviving = false;
			if(targetUnit == null)
			{
				if(levelManager.isGamePaused())
					levelManager.PauseInGame();
				if(targetUnit != null)
					targetUnit.ProcessRevive(false);
				return;
			}
			isSkipRevive = true;
			if(targetUnit != null)
				targetUnit.ProcessRevive(false);			
			Muneris.LogEventParams("[PVE] Use Revive Potion", "Choice", "NO");
			if(levelManager.isGamePaused())
				levelManager.PauseInGame();
			break;
		}
	}

	/// <summary>
	/// The duration is read from the affectedDuration attribute of another item's definition; one
	/// BuffData object is handed to both buff components.
	/// </summary>
	private void AddInvincibleBuff()
	{
		float value = float.Parse(Manager.ItemConfig.GetDefinitionByInternalKey("CI03").GetAttributeValue("affectedDuration"));
		BuffData buffData = new BuffData();
		buffData.id = "Armor";
		buffData.value = InvincibleBuff.INVINCIBLE_ARMOR;
		buffData.visualEffectName = "Invulnerable";
		buffData.length = value;

		targetUnit.Hp = targetUnit.MaxHp;
		
		Hero hero = unitManager.SummonedHero;
		// A unit already carrying an InvincibleBuff gets neither a new buff nor a health refill
		// here.
		if(hero != null && hero.GetComponent<InvincibleBuff>() == null)
		{
			InvincibleBuff invincibleBuff = hero.gameObject.AddComponent<InvincibleBuff>();
			invincibleBuff.AddBuff(buffData);
			hero.Hp = hero.MaxHp;
		}
		Character homePortal = unitManager.HomePortal;
		if(homePortal != null && homePortal.GetComponent<InvincibleBuff>() == null)
		{
			InvincibleBuff invincibleBuff = homePortal.gameObject.AddComponent<InvincibleBuff>();
			invincibleBuff.AddBuff(buffData);
			homePortal.Hp = homePortal.MaxHp;
		}
		// Living non-boss enemies are pushed back; bosses and dead units stay put.
		foreach(Character unit in unitManager.UnitCounter.EnemySpawnList.Values)
		{
			if(!unit.IsDead && unit.UnitType != UnitType.Boss)
				unit.DoRepulse(0,2.2f);
		}
		if(targetUnit != null)
			targetUnit.ProcessRevive(true);
		if(levelManager.isGamePaused())
			levelManager.PauseInGame();
	}
}
