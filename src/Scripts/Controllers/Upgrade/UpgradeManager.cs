using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// this is the core core of upgrade system. should be a singleton class and can be called from anywhere
/// </summary>
public class UpgradeManager : MonoBehaviour 
{
	/// <summary>
	/// Attribute names read from a Definition or from its current ObjectLevelDefinition.
	/// </summary>
	const string KEY_BUY_UNIT = "buyUnit";
	const string KEY_UPGRADE_PRICE = "upgradePrice";
	const string KEY_UNLOCK_LEVEL = "unlockLevel";
	const string KEY_UNLOCK_PRICE = "unlockPrice";

	UserProfileManager userProfileMgr;
	UserProfile userProfile;

	/// <summary>
	/// Awakes this instance.
	/// </summary>
	public void Awake()
	{
		// The profile is cached here, but most methods fetch it again because the selected hero
		// can change.
		userProfileMgr = Manager.UserProfileManager;
		userProfile = userProfileMgr.GetSelectedProfile();
	}

	/// <summary>
	/// Upgrades the specified pur type.
	/// </summary>
	/// <param name="purType">Type of the pur.</param>
	/// <param name="config">The config.</param>
	/// <param name="key">The key.</param>
	/// <returns></returns>
	public bool Upgrade(PurchaseType purType, Configuration config, string key)
	{
		if (config == null) 
		{
			Debug.Log("Config can not be null");
			return false;
		}

		userProfile = userProfileMgr.GetSelectedProfile();

		Definition def = config.GetDefinitionByInternalKey(key);
		ObjectLevelDefinition objLevelDef = userProfile.GetCurrectLevel(config, key);
		// LevelNum "-1" means not bought yet. int.Parse throws on a non-numeric LevelNum.
		int currentLevel = int.Parse(objLevelDef.LevelNum);

		// The item is at max when its level count is reached (5 levels, current 5) or when the
		// current level's upgradePrice is "Max".
		if (def.LevelArray.Count <= currentLevel || (objLevelDef.LevelNum != "-1" && objLevelDef.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max")))
		{
			Debug.Log ("reach max level");
			return false;
		}

		// price
		string buyUnit				= def.AttributeMap[KEY_BUY_UNIT]==null ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		// A first purchase is priced from the definition's unlockPrice, and a missing value is 0.
		// A missing buyUnit becomes "0", which Enum.Parse reads as enum value 0.
		int	   upgradePrice			= def.AttributeMap[KEY_UNLOCK_PRICE]==null ? 0 :  int.Parse(def.AttributeMap[KEY_UNLOCK_PRICE].ToString());

		// if it's not the first time, then load price from player profile
		if (currentLevel != -1)
		{
			buyUnit			= objLevelDef.GetAttributeValue(KEY_BUY_UNIT);
			upgradePrice	= int.Parse(objLevelDef.GetAttributeValue(KEY_UPGRADE_PRICE));
		}

		// == check any lock flag ==
		// 1) is level locked?
		if (IsLocked(purType, def)) 
		{
			Debug.Log ("level locked");
			return false;
		}

		// 2) is enough cash?
		BuyUnit		buyType	= (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnit);
		// Any unit other than Coins is paid from Gems.
		int			cashTotal = buyType == BuyUnit.Coins ? userProfile.Coins : userProfile.Gems;

		// cash enough, upgrade!
		if (cashTotal >= upgradePrice) 
		{
			// level up new item
		 	currentLevel = currentLevel==-1 ? 1 : currentLevel+1 ;

		 	// check to load next level
		 	ObjectLevelDefinition curLevel = config.GetSpecificLevel(key, currentLevel);
			// save it to particular class
			if (purType == PurchaseType.Hero) 
			{
				// Hero keeps only an int level. The other types keep the whole level entry.
				userProfile.HeroLevel = currentLevel;
			}
			else if (purType == PurchaseType.AutoHero) 
			{
				userProfile.AllAutoHeroLevel[key] = curLevel;
			}
			else if (purType == PurchaseType.Unit) 
			{
				userProfile.AllArmyLevel[key] = curLevel;
			}
			else if (purType == PurchaseType.SpecialSkill) 
			{
				userProfile.SPLevel[key] = curLevel;
			}
			else if (purType == PurchaseType.Support) 
			{
				userProfile.AllSupportLevel[key] = curLevel;
				// Refreshes the derived limits. The profile must hold all three support keys with
				// numeric values, or this throws.
				userProfile.MPLevel = int.Parse(userProfile.AllSupportLevel["mpGeneratorLevel"].LevelNum);
				userProfile.SpSlotLimit = int.Parse(userProfile.AllSupportLevel["SPSlotLimit"].GetAttributeValue("size"));
				userProfile.SummonLimit	= int.Parse(userProfile.AllSupportLevel["summonSlotLimit"].GetAttributeValue ("size"));
			}

	 		// deduct it when upgrade successfully
	 		Purchase(buyType, upgradePrice);

	 		// The level is saved under "<hero>_<key>", for example "Hero2_" + key, after the
	 		// deduction.
	 		string saveString = userProfileMgr.GetSelectedHero() + "_" + key; 
	 		userProfileMgr.AddKeyPairConfig(saveString, currentLevel.ToString());

		 	// it means upgrade successfully
		 	return true;
		}
		// not enough cash
		else 
		{
			Debug.Log("not enough " + buyType);
			return false;
		}
	} // end Upgrade()

	/// <summary>
	/// Purchases the item.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <returns></returns>
	public bool PurchaseItem(string key)
	{
		// Buys a single unit.
		return PurchaseItem(key, 1);
	}

	/// <summary>
	/// Purchases the item.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <param name="amount">The amount.</param>
	/// <returns></returns>
	public bool PurchaseItem(string key, int amount)
	{
		userProfile = userProfileMgr.GetSelectedProfile();

		Definition def = Manager.ItemConfig.GetDefinitionByInternalKey(key);

		// == check any lock flag ==
		// 1) stage was cleared?
		object obj 		 = def.AttributeMap[KEY_UNLOCK_LEVEL];
		// A missing unlockLevel is 0, so the stage never locks the item.
		int	   unlockStage = obj==null ? 0 :  int.Parse(obj.ToString());

		int playingDungeon		= userProfile.GetLastDungeon();
		int playingStage		= userProfile.GetLastStage(playingDungeon); 
		int stageLevel			= Manager.DungeonConfig.GetStageLevel(playingDungeon, playingStage);

		// Compared against the stage level of the last stage played in the last dungeon.
		if (unlockStage > stageLevel)
		{
			Debug.Log ("level locked");
			return false;
		}


		// price
		obj 				= def.AttributeMap[KEY_BUY_UNIT];
		string buyUnit 		= obj==null ? "0" : obj.ToString();
		obj 				= def.AttributeMap[KEY_UPGRADE_PRICE];
		// The item price comes from upgradePrice. The total charged is price * amount.
		int	   price		= obj==null ? 0 :  int.Parse(obj.ToString());

		// 2) is enough cash?
		BuyUnit		buyType	= (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnit);
		int			cashTotal = buyType == BuyUnit.Coins ? userProfile.Coins : userProfile.Gems;

		// cash enough, upgrade!
		if (cashTotal >= price * amount) 
		{
	 		// deduct it when upgrade successfully
	 		Purchase(buyType, price * amount);

	 		string itemQtyKey = userProfileMgr.GetSelectedHero() + "_" + key + "_ItemQty";
	 		// The stored quantity must already exist as a number, or int.Parse throws.
	 		int itemQty = int.Parse(userProfileMgr.GetKeyPairConfig(itemQtyKey));

			itemQty += amount;

	 		userProfileMgr.AddKeyPairConfig(itemQtyKey, itemQty.ToString());

			// save it to Inventory
			obj					= def.AttributeMap["itemType"];
			string itemTypeStr	= obj==null ? "0" : obj.ToString();
			ItemType iType		= (ItemType)System.Enum.Parse(typeof(ItemType), itemTypeStr);

			if (iType == ItemType.BeforeGame) 
			{
				// The key must already be in the dictionary, because += reads it first. Any type
				// other than BeforeGame counts as in-game.
				userProfile.BeforeGameItemQty[key] += amount;
			}
			else
			{
				userProfile.InGameItemQty[key] += amount;
			}

			// for Analytics, purchase item
			Muneris.LogEventParams("[" + Manager.UserProfileManager.GetSelectedProfile().GameMode + "] " + "Purchase " + PurchaseType.Item,
				"ID",  	 key,
				"Qty", 	 itemQty
			);

		 	// it means upgrade successfully
		 	return true;
		}
		// not enough cash
		else 
		{
			Debug.Log("not enough " + buyType + ", require " + price*amount);
			return false;
		}
	} // end PurchaseItem()



	/// <summary>
	/// Purchases the specified buy unit.
	/// </summary>
	/// <param name="buyUnit">Buy unit.</param>
	/// <param name="amount">The amount.</param>
	/// <returns></returns>
	public int Purchase(BuyUnit buyUnit, int amount)
	{
		// Returns the balance left after the change, or 0 for any other unit. There is no balance
		// check, so callers must check first. A negative amount adds funds.
		int retCash = 0;
		userProfile = userProfileMgr.GetSelectedProfile();

		if (buyUnit == BuyUnit.Coins)
		{
			// deduct it when upgrade successfully
			userProfile.Coins -= amount;
			// Coins are saved per hero, under "<hero>_CoinTotal".
			userProfileMgr.AddKeyPairConfig(userProfileMgr.GetSelectedHero() + "_CoinTotal", userProfile.Coins.ToString());

			retCash = userProfile.Coins;
		}
		else if (buyUnit == BuyUnit.Gems)
		{
			// deduct it when upgrade successfully
			userProfile.Gems -= amount;
			// Gems are saved under one key shared by all heroes.
			userProfileMgr.AddKeyPairConfig("GemTotal", userProfile.Gems.ToString());

			retCash = userProfile.Gems;
		}

		return retCash;
	}

	/// <summary>
	/// Determines whether the specified pur type is locked.
	/// </summary>
	/// <param name="purType">Type of the pur.</param>
	/// <param name="def">The definition.</param>
	/// <returns>
	///   <c>true</c> if the specified pur type is locked; otherwise, <c>false</c>.
	/// </returns>
	public bool IsLocked(PurchaseType purType, Definition def)
	{
		int playingDungeon = userProfile.GetLastDungeon();
		int playingStage = userProfile.GetLastStage(playingDungeon);
		int stageLevel = Manager.DungeonConfig.GetStageLevel(playingDungeon, playingStage);

		// The item is locked while the next unlock level is above the current stage level.
		return NextUnlockLevel(purType, def) > stageLevel;
	}

	/// <summary>
	/// Returns the stage level needed for the next level. A type not listed here leaves dict empty,
	/// and the lookup below throws.
	/// </summary>
	public int NextUnlockLevel(PurchaseType purType, Definition def) 
	{
		string nextUnlockLevel = "0";
		
		Dictionary<string, ObjectLevelDefinition> dict = new Dictionary<string, ObjectLevelDefinition>();

		userProfile = userProfileMgr.GetSelectedProfile();

		if (purType == PurchaseType.Hero) 
		{
			// HeroLevel is 1-based: level 1 reads LevelArray[0].
			dict.Add(def.Key, (ObjectLevelDefinition)def.LevelArray[userProfile.HeroLevel - 1]);
		}
		else if (purType == PurchaseType.Base) 
		{
			dict.Add(def.Key, userProfile.GetCurrectLevel(Manager.EnvUnitConfig, def.Key));
		}
		else if (purType == PurchaseType.AutoHero) 
		{
			// This refers to the profile's own dictionary, not a copy. It is only read here.
			dict = userProfile.AllAutoHeroLevel;
			// if auto hero not summoned yet!!
			if (dict[def.Key].LevelNum.Equals("-1"))
			{
				string heroName			= Manager.UserProfileManager.GetSelectedHero();
				Definition buyerData 	= Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroName);
						
				// An unsummoned auto hero unlocks at the selected hero's "unlock<key>" value, or 0
				// if that value is missing.
				string unlockAttr 		= buyerData.GetAttributeValue("unlock" + def.Key);
				if (unlockAttr != null)
				{
					return int.Parse(unlockAttr);
				}
				return 0;
			}
		}
		else if (purType == PurchaseType.Unit) 
		{
			dict = userProfile.AllArmyLevel;
		}
		else if (purType == PurchaseType.SpecialSkill)
		{
			dict = userProfile.SPLevel;
		}
		else if (purType == PurchaseType.Support)
		{
			dict = userProfile.AllSupportLevel;
		}
		else if (purType == PurchaseType.Item)
		{
			return int.Parse(def.GetAttributeValue(KEY_UNLOCK_LEVEL));
		}


		// An item not bought yet uses the definition's unlockLevel. An owned item uses its current
		// level's value, and a missing value means 0.
		if (dict[def.Key].LevelNum.Equals("-1")) 
		{
			nextUnlockLevel = def.GetAttributeValue(KEY_UNLOCK_LEVEL);
		}
		else
		{
			nextUnlockLevel = dict[def.Key].GetAttributeValue(KEY_UNLOCK_LEVEL) == null ? "0" : dict[def.Key].GetAttributeValue(KEY_UNLOCK_LEVEL);
		}

		return int.Parse(nextUnlockLevel);
	}

	/// <summary>
	/// Auto unlock the specific character
	/// </summary>
	/// <param name="purType">Pur type.</param>
	/// <param name="config">Config.</param>
	/// <param name="def">Def.</param>
	/// <returns>True - unlocked, False - Failed to unlock</returns>
	public bool AutoUnlock(PurchaseType purType, Configuration config, Definition def) 
	{
		// Items never auto-unlock.
		if (purType == PurchaseType.Item) 
		{
			return false;
		}

		int playingDungeon 	= userProfile.GetLastDungeon();
		int playingStage	= userProfile.GetLastStage(playingDungeon);
		int stageLevel 		= Manager.DungeonConfig.GetStageLevel(playingDungeon, playingStage);

		// This needs an exact match, so the unlock fires only while the current stage level equals
		// the threshold.
		if (NextUnlockLevel(purType, def) != stageLevel) 
		{
			return false;
		}

		// already unlock, then lock function return
		if ((int.Parse(userProfile.GetCurrectLevel(config, def.Key).LevelNum)) > 0)
		{
			return false;
		}

		// not have price attribute, set price to 0
		if (def.AttributeMap[KEY_UNLOCK_PRICE] == null) 
		{
			// Only a free unlock (unlockPrice missing or "0") goes through Upgrade, which still
			// applies the lock and cash checks.
			return Upgrade(purType, config, def.Key);
		}
		else if (def.GetAttributeValue(KEY_UNLOCK_PRICE) == "0")
		{
			return Upgrade(purType, config, def.Key);
		}

		return false;
	}
}
