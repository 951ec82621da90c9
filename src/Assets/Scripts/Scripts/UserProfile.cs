/*
 * Keeps one hero's saved game state in memory: hero, skill, unit and support levels, selected
 * loadouts, item counts, dungeon and stage progress, bonus stages and currency. The constructor
 * calls LoadUserProfile, which first resets every field to defaults and then overwrites them with
 * values read from the profile manager's key-pair and list stores, almost all under keys prefixed
 * with heroKey. LoadPresetUserProfile can then replace parts of that state in memory for one
 * level. Advance moves the current dungeon and stage forward during play, and the Save methods
 * write the state back under the same keys that loading reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserProfile
{
	/// <summary>
	/// Maps a dungeon id to the highest stage recorded for it; a dungeon counts as unlocked only
	/// when it is a key here. This one instance is cleared and refilled rather than replaced, so it
	/// always has at least the entry (1,1) after a reset or load.
	/// </summary>
	private Dictionary<int, int> levelProgress = new Dictionary<int, int>();
	/// <summary>
	/// Splits the saved progress string; SaveLevelProgress joins with the same comma, so the two
	/// must stay in step.
	/// </summary>
	const char delimiter = ',';

	const int MAP_INDEX = 0;
	const int STAGE_INDEX = 1;

	GamePlayMode playMode;

	/// <summary>
	/// Prefix of almost every stored key. LoadUserProfile parses its last character as an int, so
	/// it must end in a digit.
	/// </summary>
	string heroKey;

	/// <summary>
	/// Equals heroKey after loading; LoadPresetUserProfile may swap it for a preset hero without
	/// changing heroKey, so saved keys still use heroKey.
	/// </summary>
	string ingameHeroKey;
	int heroLevel;

	List<string> selectedSP;
	Dictionary<string, ObjectLevelDefinition> spLevel;
	Dictionary<string, ObjectLevelDefinition> allSupportLevel;

	int spSlot;
	int spSlotLimit;

	/// <summary>
	/// The entry at index (last digit of heroKey minus 1) is dropped from allAutoHeroLevel on load.
	/// For example, a heroKey ending in "2" removes "B02".
	/// </summary>
	string[] SUMMON_HERO_KEY = { "B01", "B02", "B03" };

	List<string> selectedAutoHero;
	Dictionary<string, ObjectLevelDefinition> allAutoHeroLevel;
	Dictionary<string, ObjectLevelDefinition> allArmyLevel;

	int autoHeroSlot;
	int summonLimit;

	List<string> selectedArmy;
	List<string> selectedSummonArmy;

	List<string> activatedItem;
	Dictionary<string, int> beforeGameItemQty;
	/// <summary>
	/// Holds item keys for slots 0 and 1; load and save both use exactly these two indices.
	/// </summary>
	Dictionary<int, List<string>> slotItemKey;
	Dictionary<string, int> inGameItemQty;

	List<int> bounsStages = new List<int>();

	/// <summary>
	/// Holds the dungeon at MAP_INDEX and the stage at STAGE_INDEX.
	/// </summary>
	int[] currentLevel = new int[2];
	int newDungeon;


	int coins;
	int gems;

	int unlockNoteLevel;
	int unlockNoteDungeon;

	int lastMapPoint;
	int mpLevel;
	UserProfileManager userProfileMgr;

	public UserProfile(UserProfileManager userProfileMgr, string heroKey)
	{
		this.heroKey = heroKey;
		this.userProfileMgr = userProfileMgr;
		LoadUserProfile();
	}

	public bool IsGameEnded { get; set; }

	public GamePlayMode GameMode { get { return this.playMode; } set { this.playMode = value; } }

	public string HeroKey { get { return this.heroKey; } set { this.heroKey = value; } }

	public string IngameHeroKey { get { return this.ingameHeroKey; } set { this.ingameHeroKey = value; } } 
	public int HeroLevel { get { return this.heroLevel; } set { this.heroLevel = value; } }

	public List<string> SelectedSP { get { return this.selectedSP; } set { this.selectedSP = value; } }
	public Dictionary<string, ObjectLevelDefinition> SPLevel { get { return this.spLevel; } set { this.spLevel = value; } }
	public Dictionary<string, ObjectLevelDefinition> AllSupportLevel { get { return this.allSupportLevel; } set { this.allSupportLevel = value; } }
	public int SpSlot { get { return this.spSlot; } set { this.spSlot = value; } }
	public int SpSlotLimit { get { return this.spSlotLimit; } set { this.spSlotLimit = value; } }

	public List<string> SelectedAutoHero { get { return this.selectedAutoHero; } set { this.selectedAutoHero = value; } }
	public Dictionary<string, ObjectLevelDefinition> AllAutoHeroLevel { get { return this.allAutoHeroLevel; } set { this.allAutoHeroLevel = value; } }

	public Dictionary<string, ObjectLevelDefinition> AllArmyLevel { get { return this.allArmyLevel; } set { this.allArmyLevel = value; } }
	public int AutoHeroSlot { get { return this.autoHeroSlot; } set { this.autoHeroSlot = value; } }
	public int SummonLimit { get { return this.summonLimit; } set { this.summonLimit = value; } }

	public List<string> SelectedArmy { get { return this.selectedArmy; } set { this.selectedArmy = value; } }
	public List<string> SelectedSummonArmy { get { return this.selectedSummonArmy; } set { this.selectedSummonArmy = value; } }

	public List<string> ActivatedItem { get { return this.activatedItem; } set { this.activatedItem = value; } }
	public Dictionary<string, int> BeforeGameItemQty { get { return this.beforeGameItemQty; } set { this.beforeGameItemQty = value; } }
	public Dictionary<int, List<string>> SlotItemKey { get { return this.slotItemKey; } set { this.slotItemKey = value; } }
	public Dictionary<string, int> InGameItemQty { get { return this.inGameItemQty; } set { this.inGameItemQty = value; } }

	public Dictionary<int, int> LevelProgress { get { return this.levelProgress; } set { this.levelProgress = value; } }
	public List<int> BounsStages { get { return this.bounsStages; } set { this.bounsStages = value; } }
	public int CurrentDungeon { get { return this.currentLevel[MAP_INDEX]; } set { Debug.Log("set CurrentDungeon" + value); this.currentLevel[MAP_INDEX] = value; } }
	public int CurrentStage { get { return this.currentLevel[STAGE_INDEX]; } set { this.currentLevel[STAGE_INDEX] = value; } }




	public int Coins { get { return this.coins; } set { this.coins = value; } }
	public int Gems { get { return this.gems; } set { this.gems = value; } }

	public int UnlockNotificationLevel { get { return this.unlockNoteLevel; } set { this.unlockNoteLevel = value; } }
	public int UnlockNotificationDungeon { get { return this.unlockNoteDungeon; } set { this.unlockNoteDungeon = value; } }

	public int LastMapPoint { get { return this.lastMapPoint; } set { this.lastMapPoint = value; } }

	public int MPLevel { get { return this.mpLevel; } set { this.mpLevel = value; } }

	/// <summary>
	/// Returns false for a dungeon with no recorded progress. Otherwise it compares stage levels
	/// from DungeonConfig for the furthest stage reached and the current stage, and it also returns
	/// true when the current dungeon's recorded value is exactly 21.
	/// </summary>
	public bool IsReplay()
	{
		if (!LevelProgress.ContainsKey(CurrentDungeon))
			return false;
		return Manager.DungeonConfig.GetStageLevel(GetLastDungeon(), GetLastStage(GetLastDungeon())) > Manager.DungeonConfig.GetStageLevel(CurrentDungeon, CurrentStage) || LevelProgress[CurrentDungeon] == 21;
	}

	/// <summary>
	/// Outside the bonus dungeon, the stage is incremented and the recorded progress is raised,
	/// never lowered. For example, with 10 stages in dungeon 2, advancing from stage 10 gives stage
	/// 11 and progress[2]=11. Because 11 &gt; 10 the dungeon moves to 3. If dungeon 3 exceeds the
	/// dungeon count, it steps back to 2, the stage is clamped to 10 and IsGameEnded is set.
	/// Otherwise dungeon 3 gets progress 1 the first time and the stage becomes 1.
	/// </summary>
	public void Advance()
	{
		
		Debug.Log("Advance :" + currentLevel[MAP_INDEX] + ", " + currentLevel[STAGE_INDEX]);
		if (currentLevel[MAP_INDEX] != LevelConfiguration.DUNGEON_BOUNS_STAGE)
		{
			currentLevel[STAGE_INDEX]++;
			if (levelProgress.ContainsKey(currentLevel[MAP_INDEX]))
			{
				if (currentLevel[STAGE_INDEX] > levelProgress[currentLevel[MAP_INDEX]])
				{
					// A replayed earlier stage leaves the higher saved progress in place.
					levelProgress[currentLevel[MAP_INDEX]] = currentLevel[STAGE_INDEX];
				}
			}
			else
			{
				levelProgress.Add(currentLevel[MAP_INDEX], currentLevel[STAGE_INDEX]);
			}

			//change Dungeon
			int totalStage = Manager.DungeonConfig.GetTotalStages(currentLevel[MAP_INDEX]);
			if (currentLevel[STAGE_INDEX] > totalStage)
			{
				// The finished dungeon keeps its value of totalStage+1 in levelProgress; only
				// currentLevel changes from here on.
				currentLevel[MAP_INDEX]++;
				int totalDungeon = Manager.DungeonConfig.GetTotalDungeons();

				if (currentLevel[MAP_INDEX] > totalDungeon)
				{
					Debug.Log("Advance IsGameEnded :" + currentLevel[STAGE_INDEX]);
					currentLevel[MAP_INDEX]--;
					if (currentLevel[STAGE_INDEX] > totalStage)
					{
						currentLevel[STAGE_INDEX] = totalStage;
						IsGameEnded = true;
					}
				}
				else
				{
					Debug.Log("Advance NotGameEnded:" + currentLevel[STAGE_INDEX]);
					if (!levelProgress.ContainsKey(currentLevel[MAP_INDEX]))
					{
						// Only a first visit to the dungeon is saved straight away and flagged
						// through NewDungeon; a revisit just resets the stage.
						levelProgress.Add(currentLevel[MAP_INDEX], 1);
						SaveLevelProgress();
						NewDungeon = currentLevel[MAP_INDEX];
					}
					currentLevel[STAGE_INDEX] = 1;
				}
			}
		}
		else
		{ 
			//Bouns 関卡
			if (!BounsStages.Contains(CurrentStage))
			{
				// The bonus dungeon never moves the stage forward; it records each cleared stage
				// once and rewrites the whole stored list.
				BounsStages.Add(CurrentStage);
				SaveBounsStage();
			}
			Debug.Log("Advance Bouns stages:" + currentLevel[MAP_INDEX] + " " + currentLevel[STAGE_INDEX]);
		}
	}

	public int NewDungeon 
	{ 
		get { 
			return this.newDungeon; 
		} 
		set	{
			// Writes to the store only when the value changes, so setting the same dungeon again
			// does not write.
			if (value != newDungeon) {
				userProfileMgr.AddKeyPairConfig(heroKey + "_NewDungeon", value.ToString());
				this.newDungeon = value;
			}
		} 
	}

	/// <summary>
	/// Returns 0 when levelProgress is empty; normally it holds at least dungeon 1.
	/// </summary>
	public int GetLastDungeon()
	{
		int lastDungeon = 0;
		foreach (int key in levelProgress.Keys)
		{
			lastDungeon = Mathf.Max(key, lastDungeon);
		}
		return lastDungeon;
	}

	public int GetLastStage(int dungeonId)
	{
		// The dictionary indexer throws for a dungeon that has no entry, so callers should check
		// IsDungeonUnlocked first.
		return levelProgress[dungeonId];
	}

	public bool IsStageUnlocked(int dungeonId, int stageId)
	{
		// The short-circuit && keeps the indexer from running for a dungeon that has no entry.
		if (IsDungeonUnlocked(dungeonId) && levelProgress[dungeonId] >= stageId)
			return true;
		return false;
	}

	public bool IsDungeonUnlocked(int dungeonId)
	{
		return levelProgress.ContainsKey(dungeonId);
	}

	/// <summary>
	/// Builds one character per dungeon, in id order from 1. It writes '1' when the dungeon has no
	/// unlockPrice attribute or the price is "0", and '0' otherwise. For example, prices (none,
	/// "0", "500") give "110". The mask goes under a key without the hero prefix, so all heroes
	/// share it.
	/// </summary>
	public void ResetDungeonLock()
	{
		int totalDungeon = Manager.DungeonConfig.GetTotalDungeons();
		string mask = string.Empty;
		for (int i = 0; i < totalDungeon; i++)
		{
			Definition dungeon = Manager.DungeonConfig.getDungeonSetting(i + 1);
			if (dungeon.AttributeMap["unlockPrice"] != null)
			{
				if (dungeon.GetAttributeValue("unlockPrice") == "0")
				{
					mask += "1";
				}
				else
				{
					mask += "0";
				}
			}
			else
			{
				mask += "1";
			}
		}
		Debug.Log("UnLockDungeon AddKeyPairConfig - " + mask);
		userProfileMgr.AddKeyPairConfig("DungeonUnlock", mask);
	}

	public void ReloadUserProfile()
	{
		LoadUserProfile();
	}

	/// <summary>
	/// Sets defaults that LoadUserProfile depends on: hero level 1, empty collections and progress
	/// (1,1) at dungeon 1 stage 1. slotItemKey and summonLimit are not touched here;
	/// LoadUserProfile sets them.
	/// </summary>
	public void ResetUserProfile()
	{
		heroLevel = 1;

		selectedSP = new List<string>();
		spLevel = new Dictionary<string, ObjectLevelDefinition>();

		allSupportLevel = new Dictionary<string, ObjectLevelDefinition>();
		//初始化
		spSlot = 1;
		spSlotLimit = 2;

		selectedAutoHero = new List<string>();
		allAutoHeroLevel = new Dictionary<string, ObjectLevelDefinition>();

		autoHeroSlot = 0;

		selectedArmy = new List<string>();
		selectedSummonArmy = new List<string>();
		allArmyLevel = new Dictionary<string, ObjectLevelDefinition>();

		activatedItem = new List<string>();
		beforeGameItemQty = new Dictionary<string, int>();
		inGameItemQty = new Dictionary<string, int>();

		mpLevel = 0;
		coins = 0;
		gems = 0;

		levelProgress.Clear();
		levelProgress.Add(1, 1);
		currentLevel[MAP_INDEX] = 1;
		currentLevel[STAGE_INDEX] = 1;

		bounsStages.Clear();
		unlockNoteLevel = 0;
		unlockNoteDungeon = 0;
	}

	/// <summary>
	/// Resetting first matters because later steps call Add on allSupportLevel, inGameItemQty,
	/// beforeGameItemQty and levelProgress. Without the reset, a reload would throw on duplicate
	/// keys. Values that are missing from the store keep their reset defaults.
	/// </summary>
	public void LoadUserProfile()
	{
		Debug.Log("Start load " + heroKey + " profile");
		ResetUserProfile();

		ingameHeroKey = heroKey;
		string levelString;
		// The hero's own level is stored under heroKey twice, as heroKey_heroKey.
		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_" + heroKey);
		heroLevel = levelString == null ? heroLevel : int.Parse(levelString);

		selectedSP = userProfileMgr.GetListConfig(heroKey + "_SelectedSP");
		spLevel = new Dictionary<string, ObjectLevelDefinition>();

		List<Definition> key = Manager.SpConfig.GetHeroSPList(heroKey);
		for (int i = 0; i < key.Count; i++)
		{
			levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_" + key[i].Key);
			// A skill with no stored level defaults to level 1, while LoadUnitLevel defaults other
			// units to -1.
			int lv = levelString == null ? 1 : int.Parse(levelString);
			ObjectLevelDefinition objectLevelDef = Manager.SpConfig.GetSpecificLevel(key[i].Key, lv);
			spLevel.Add(key[i].Key, objectLevelDef);
		}

		List<Definition> unitKeyList = Extensions.ArrayToList<Definition>(Manager.GameConfig.SupportList);
		Dictionary<string, ObjectLevelDefinition> allLevel = LoadUnitLevel(Manager.GameConfig, unitKeyList);
		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in allLevel)
		{
			allSupportLevel.Add(kv.Key, kv.Value);
		}
		// A LevelNum of "-1" means no stored level. In that case the first entry of the
		// definition's LevelArray is used, and its "size" attribute becomes the slot limit. The
		// indexer throws if the support list lacks this key.
		if (allSupportLevel["SPSlotLimit"].LevelNum == "-1")
		{
			Definition SPSlotLimitDefinition = Manager.GameConfig.GetDefinitionByInternalKey("SPSlotLimit");
			Debug.Log("SPSlotLimit");
			spSlotLimit = int.Parse(((ObjectLevelDefinition)SPSlotLimitDefinition.LevelArray[0]).GetAttributeValue("size"));
			allSupportLevel["SPSlotLimit"] = (ObjectLevelDefinition)SPSlotLimitDefinition.LevelArray[0];
		}
		else
		{
			spSlotLimit = int.Parse(allSupportLevel["SPSlotLimit"].GetAttributeValue("size"));
		}

		if (allSupportLevel["summonSlotLimit"].LevelNum == "-1")
		{
			Definition summonSlotLimitDefinition = Manager.GameConfig.GetDefinitionByInternalKey("summonSlotLimit");
			summonLimit = int.Parse(((ObjectLevelDefinition)summonSlotLimitDefinition.LevelArray[0]).GetAttributeValue("size"));
			allSupportLevel["summonSlotLimit"] = (ObjectLevelDefinition)summonSlotLimitDefinition.LevelArray[0];
		}
		else
		{
			summonLimit = int.Parse(allSupportLevel["summonSlotLimit"].GetAttributeValue("size"));
		}

		if (allSupportLevel["mpGeneratorLevel"].LevelNum == "-1")
		{
			Definition mpGeneratorLevelDef = Manager.GameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
			// With no stored generator level, the MP level starts at 1 and uses the first level
			// entry.
			mpLevel = 1;
			allSupportLevel["mpGeneratorLevel"] = (ObjectLevelDefinition)mpGeneratorLevelDef.LevelArray[0];
		}
		else
		{
			mpLevel = int.Parse(allSupportLevel["mpGeneratorLevel"].LevelNum);
		}

		selectedAutoHero = userProfileMgr.GetListConfig(heroKey + "_AutoHeroSummonList");

		List<Definition> autoHeroKeyList = Extensions.ArrayToList<Definition>(Manager.ArmyUnitConfig.GetAutoHeroList());
		allAutoHeroLevel = LoadUnitLevel(Manager.ArmyUnitConfig, autoHeroKeyList);
		// For example, heroKey "H3" gives heroIndex 2, which removes "B03". An index outside 0 to
		// 2 removes nothing, and a non-digit last character makes int.Parse throw.
		int heroIndex = int.Parse(heroKey.Substring(heroKey.Length - 1)) - 1;
		for (int i = 0; i < SUMMON_HERO_KEY.Length; i++)
		{
			if (i == heroIndex)
				allAutoHeroLevel.Remove(SUMMON_HERO_KEY[i]);
		}

		selectedArmy = userProfileMgr.GetListConfig(heroKey + "_ArmySummonList");
		selectedSummonArmy = userProfileMgr.GetListConfig(heroKey + "_SummonList");
		allArmyLevel = new Dictionary<string, ObjectLevelDefinition>();
		List<Definition> summonUnitKeyList = Extensions.ArrayToList<Definition>(Manager.ArmyUnitConfig.GetSummonableUnitList());
		// Replaces the empty dictionary created just above.
		allArmyLevel = LoadUnitLevel(Manager.ArmyUnitConfig, summonUnitKeyList);

		List<Definition> envUnitKeyList = Extensions.ArrayToList<Definition>(Manager.EnvUnitConfig.EnvUnitList);
		Dictionary<string, ObjectLevelDefinition> allEnvLevel = LoadUnitLevel(Manager.EnvUnitConfig, envUnitKeyList);
		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in allEnvLevel)
		{
			// Environment units share allArmyLevel with summonable units; Add throws if a key
			// appears in both lists.
			allArmyLevel.Add(kv.Key, kv.Value);
		}

		activatedItem = userProfileMgr.GetListConfig(heroKey + "_UsedItem");

		slotItemKey = new Dictionary<int, List<string>>();
		for (int i = 0; i < 2; i++) {
			slotItemKey.Add(i, userProfileMgr.GetListConfig(heroKey + "_" + i + "_SlotItem"));
		}

		// PVE, PVP and shared in-game items are merged into one list; a key that appears in more
		// than one list makes the Add below throw.
		List<Definition> itemList = Extensions.ArrayToList<Definition>(Manager.ItemConfig.GetPVEInGameItemList());
		itemList.AddRange(Extensions.ArrayToList<Definition>(Manager.ItemConfig.GetPVPInGameItemList()));
		itemList.AddRange(Extensions.ArrayToList<Definition>(Manager.ItemConfig.GetSharedInGameItemList()));
		for (int i = 0; i < itemList.Count; i++)
		{
			levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_" + itemList[i].Key + "_ItemQty");
			int ownedQty = levelString == null ? 0 : int.Parse(levelString);
			inGameItemQty.Add(itemList[i].Key, ownedQty);
		}

		List<string> before = userProfileMgr.GetListConfig(heroKey + "_BeforeItem");
		for (int i = 0; i < before.Count; i++)
		{
			// Before-game items read the same heroKey_item_ItemQty key as in-game items, so an
			// item in both shares one stored count.
			levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_" + before[i] + "_ItemQty");
			int ownedQty = levelString == null ? 0 : int.Parse(levelString);
			beforeGameItemQty.Add(before[i], ownedQty);
		}

		// The saved format is dungeon,stage pairs. For example, "1,21,2,5" gives progress {1:21,
		// 2:5} and the current position dungeon 2, stage 5. A string with an odd number of fields
		// is ignored completely. Pairs that fail to parse or are not positive are skipped.
		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_LevelProgress");
		if (levelString == null)
		{
			Debug.Log("KEY_LEVEL_PROGRESS null");
			levelProgress.Clear();
			levelProgress.Add(1, 1);
			currentLevel[MAP_INDEX] = 1;
			currentLevel[STAGE_INDEX] = 1;
		}
		else
		{
			int dungeon = 1;
			int stage = 1;
			string[] progressArray = levelString.Split(delimiter);
			if (progressArray.Length % 2 == 0)
			{
				for (int i = 0; i < progressArray.Length; i = i + 2)
				{
					int index;
					int currentStage;
					if (int.TryParse(progressArray[i], out index) && int.TryParse(progressArray[i + 1], out currentStage) && index > 0 && currentStage > 0)
					{
						// Using >= means the highest dungeon id sets the current position,
						// whatever order the pairs were saved in.
						if (index >= dungeon)
						{
							dungeon = index;
							stage = currentStage;
						}
						if (!levelProgress.ContainsKey(index))
						{
							levelProgress.Add(index, currentStage);
						}
						else
						{
							levelProgress[index] = currentStage;
						}
					
					}
				}
			}
				
			if (levelProgress.Count > 0)
			{
				currentLevel[MAP_INDEX] = dungeon;
				currentLevel[STAGE_INDEX] = stage;
			}
			else
			{
				levelProgress.Add(1, 1);
				currentLevel[MAP_INDEX] = 1;
				currentLevel[STAGE_INDEX] = 1;
			}
		}
			

		// This local list hides the field of the same name; the loop adds into the field through
		// this.bounsStages.
		List<string> bounsStages = userProfileMgr.GetListConfig(heroKey + "_BounsStages");
		for (int i = 0; i < bounsStages.Count; i++)
		{
			this.bounsStages.Add(int.Parse(bounsStages[i]));
		}

		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_NewDungeon");
		// Assigns the field directly rather than the NewDungeon setter, so loading does not write
		// the value back.
		newDungeon = levelString == null ? 0 : int.Parse(levelString);

		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_CoinTotal");
		coins = levelString == null ? coins : int.Parse(levelString);

		// The gem total has no hero prefix, so all heroes share it.
		levelString = userProfileMgr.GetKeyPairConfig("GemTotal");
		gems = levelString == null ? gems : int.Parse(levelString);

		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotificationLevel");
		unlockNoteLevel = levelString == null ? unlockNoteLevel : int.Parse(levelString);
		
		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotificationDungeon");
		unlockNoteDungeon = levelString == null ? unlockNoteDungeon : int.Parse(levelString);

		Debug.Log("Completely load " + heroKey + " profile");
	}

	/*加入判斷關卡 更換人物訂製*/
	public void LoadPresetUserProfile(int dungeon, int stage)
	{
		// Changes state in memory only, following the presets of the given level. Nothing here
		// saves, so the next LoadUserProfile brings back the stored values. The hero preset runs
		// first because the skill preset reads the skill list for the chosen ingameHeroKey.
		Debug.Log("Start load Preset profile " + dungeon + ":" + stage);
		LevelDefinition levelDefinition = Manager.LevelConfig.GetLevel(dungeon, stage);

		Preset presetType;
		if (levelDefinition.PresetType.TryGetValue("hero", out presetType))
		{
			if (presetType == Preset.Config)
			{
				// With a Config preset, the first hero listed with a level above 0 becomes the
				// in-game hero.
				foreach (KeyValuePair<string, string> heroLevel in levelDefinition.PresetHero)
				{
					if (int.Parse(heroLevel.Value) > 0)
					{
						Debug.Log("preset hero  " + heroLevel.Key + ", level " + this.heroLevel);
						ingameHeroKey = heroLevel.Key;
						this.heroLevel = int.Parse(heroLevel.Value);
						break;
					}
				}
			}
			else if (presetType == Preset.RandomSelect)
			{
				List<string> heroList = new List<string>();
				foreach (string key in levelDefinition.PresetHero.Keys)
				{
					heroList.Add(key);
				}
				// Random.Range with int arguments excludes the upper bound, so each listed hero
				// can be picked.
				ingameHeroKey = heroList[UnityEngine.Random.Range(0, heroList.Count)];
				heroLevel = int.Parse(levelDefinition.PresetHero[ingameHeroKey]);
				ObjectLevelDefinition def = Manager.ArmyUnitConfig.GetSpecificLevel(ingameHeroKey, heroLevel);
				allArmyLevel[ingameHeroKey] = def;
				Debug.Log("preset random hero  " + ingameHeroKey + ", level " + this.heroLevel);
			}
		}

		List<Definition> skillSetList = Manager.SpConfig.GetHeroSPList(ingameHeroKey);
		if (levelDefinition.PresetType.TryGetValue("skill", out presetType))
		{
			if (presetType == Preset.Config)
			{
				// Keeps only those of the hero's skills that the preset lists, at the preset
				// levels.
				selectedSP.Clear();
				spLevel.Clear();
				foreach (Definition def in skillSetList)
				{
					if (levelDefinition.PresetSkill.ContainsKey(def.Key))
					{
						ObjectLevelDefinition spDef = Manager.SpConfig.GetSpecificLevel(def.Key, int.Parse(levelDefinition.PresetSkill[def.Key]));
						Debug.Log("preset sp  " + def.Key + ", level " + spDef.LevelNum);
						selectedSP.Add(def.Key);
						spLevel.Add(def.Key, spDef);
					}
				}
			}
		}

		if (levelDefinition.PresetType.TryGetValue("army", out presetType))
		{
			if (presetType == Preset.Config)
			{
				selectedSummonArmy.Clear();
				selectedAutoHero.Clear();
				List<Definition> autoHeroDefList = Extensions.ArrayToList<Definition>(Manager.ArmyUnitConfig.GetAutoHeroList());
				foreach (Definition autoHeroDef in autoHeroDefList)
				{
					// Leaves out the auto hero whose key ends in the same character as the in-game
					// hero's key.
					bool isIngameHero = autoHeroDef.Key.Substring(autoHeroDef.Key.Length - 1).Equals(ingameHeroKey.Substring(ingameHeroKey.Length - 1));
					if (levelDefinition.PresetArmy.ContainsKey(autoHeroDef.Key) && !isIngameHero)
					{
						ObjectLevelDefinition heroDef = Manager.ArmyUnitConfig.GetSpecificLevel(autoHeroDef.Key, int.Parse(levelDefinition.PresetArmy[autoHeroDef.Key]));
						Debug.Log("preset autoHeroDef " + autoHeroDef.Key + ", level " + heroDef.LevelNum);
						selectedAutoHero.Add(autoHeroDef.Key);
						allAutoHeroLevel[autoHeroDef.Key] = heroDef;
						selectedSummonArmy.Add(autoHeroDef.Key);
					}
				}
				// The auto-hero part of the summon list is padded with "Lock" to at least two
				// entries before any army units are added.
				while (selectedSummonArmy.Count < 2)
					SelectedSummonArmy.Add("Lock");
				
				selectedArmy.Clear();
				
				List<Definition> unitDefList = Extensions.ArrayToList<Definition>(Manager.ArmyUnitConfig.GetSummonableUnitList());
				int count = 0;
				foreach (Definition unitDef in unitDefList)
				{
					if (levelDefinition.PresetArmy.ContainsKey(unitDef.Key))
					{
						ObjectLevelDefinition uDef = Manager.ArmyUnitConfig.GetSpecificLevel(unitDef.Key, int.Parse(levelDefinition.PresetArmy[unitDef.Key]));
						Debug.Log("preset unitDef " + unitDef.Key + ", level " + uDef.LevelNum);
						selectedArmy.Add(unitDef.Key);
						selectedSummonArmy.Add(unitDef.Key);
						allArmyLevel[unitDef.Key] = uDef;
						count++;
					}
				}
				
				// Adds MAX_SELECT_ARMY minus the number of preset units as "Lock" entries; no
				// padding is added when count reaches or exceeds the maximum.
				for (int i = 0; i < UserProfileManager.MAX_SELECT_ARMY - count; i++)
				{
					selectedSummonArmy.Add("Lock");
				}
			}
		}
		
		// Only the presence of an envUnit preset is checked. Units the preset does not list get
		// level -1, and the base unit changes only when it is listed.
		if (levelDefinition.PresetType.TryGetValue("envUnit", out presetType))
		{
			List<Definition> envDefList = Extensions.ArrayToList<Definition>(Manager.EnvUnitConfig.EnvUnitList);
			foreach (Definition envDef in envDefList)
			{
				if (levelDefinition.PresetArmy.ContainsKey(envDef.Key))
				{
					ObjectLevelDefinition env = Manager.EnvUnitConfig.GetSpecificLevel(envDef.Key, int.Parse(levelDefinition.PresetArmy[envDef.Key]));
					Debug.Log("preset envDef " + envDef.Key + ", level " + env.LevelNum);
					allArmyLevel[envDef.Key] = env;
				}
				else
				{
					ObjectLevelDefinition disableDef = Manager.EnvUnitConfig.GetSpecificLevel(envDef.Key, -1);
					Debug.Log("preset envDef " + envDef.Key + ", level " + disableDef.LevelNum);
					allArmyLevel[envDef.Key] = disableDef;
				}
			}
			if (levelDefinition.PresetArmy.ContainsKey(Manager.EnvUnitConfig.BaseDef.Key))
			{
				ObjectLevelDefinition env = Manager.EnvUnitConfig.GetSpecificLevel(Manager.EnvUnitConfig.BaseDef.Key, int.Parse(levelDefinition.PresetArmy[Manager.EnvUnitConfig.BaseDef.Key]));
				Debug.Log("preset envDef " + Manager.EnvUnitConfig.BaseDef.Key + ", level " + env.LevelNum);
				allArmyLevel[Manager.EnvUnitConfig.BaseDef.Key] = env;
			}
		}
		
		// Rereads the stored activated items, which drops any unsaved changes to that list.
		activatedItem = userProfileMgr.GetListConfig(heroKey + "_UsedItem");
		
		//preset MP level
		string presetMpLevel;
		if (levelDefinition.PresetSetting.TryGetValue("mpLevel", out presetMpLevel))
		{
			Definition mpGeneratorLevelDef = Manager.GameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
			mpLevel = int.Parse(presetMpLevel);
			// The preset MP level is 1-based, so level 1 reads LevelArray[0].
			allSupportLevel["mpGeneratorLevel"] = (ObjectLevelDefinition)mpGeneratorLevelDef.LevelArray[int.Parse(presetMpLevel)-1];
			Debug.Log("Preset Mp level " + mpLevel);
		}

		Debug.Log("Completely preset  ");
	}

	/// <summary>
	/// Reads one unit's stored level, or -1 when none is stored, and resolves it through the given
	/// configuration, as LoadUnitLevel does for each key.
	/// </summary>
	public ObjectLevelDefinition GetCurrectLevel(Configuration config, string key)
	{
		string levelString;
		levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_" + key);
		int level = levelString == null ? -1 : int.Parse(levelString);
		return config.GetSpecificLevel(key, level);
	}

	/// <summary>
	/// SP, auto-hero, army and support levels all use the pattern heroKey_key, so a key in more
	/// than one dictionary keeps the value written last. SaveSelectedArmy's result is ignored, so
	/// its lists stay unchanged when the selection exceeds summonLimit. SaveInGameQty runs after
	/// SaveBeforeGameItemQty, so shared item keys end up with the in-game count.
	/// </summary>
	public void SaveUserProfile()
	{
		Debug.Log("Start save " + heroKey + " profile");
		userProfileMgr.AddKeyPairConfig(heroKey + "_" + heroKey, heroLevel.ToString());

		userProfileMgr.ResetListConfig(heroKey + "_SelectedSP");
		List<string> itemNameList = selectedSP;
		for (int j = 0; j < itemNameList.Count; j++)
		{
			userProfileMgr.AddListConfig(heroKey + "_SelectedSP", itemNameList[j]);
		}

		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in spLevel)
		{
			string key = kv.Key;
			ObjectLevelDefinition def = kv.Value;
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + key, def.LevelNum);
		}

		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in allAutoHeroLevel)
		{
			string key = kv.Key;
			ObjectLevelDefinition def = kv.Value;
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + key, def.LevelNum);
		}

		SaveSelectedArmy();

		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in allArmyLevel)
		{
			string key = kv.Key;
			ObjectLevelDefinition def = kv.Value;
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + key, def.LevelNum);
		}

		SaveUsedItem();
		SaveBeforeGameItemQty();
		SaveSlotItemKey();
		SaveInGameQty();

		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in allSupportLevel)
		{
			string key = kv.Key;
			ObjectLevelDefinition def = kv.Value;
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + key, def.LevelNum);
		}

		SaveLevelProgress();

		userProfileMgr.AddKeyPairConfig(heroKey + "_CoinTotal", coins.ToString());
		userProfileMgr.AddKeyPairConfig("GemTotal", gems.ToString());
		userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotificationLevel", unlockNoteLevel.ToString());
		userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotificationDungeon", unlockNoteDungeon.ToString());

		Debug.Log("Finish save " + heroKey + " profile");
	}

	public void SaveLevelProgress()
	{
		// Skipped when there is no progress, so an empty dictionary never overwrites the stored
		// string.
		if (levelProgress.Count > 0)
		{
			List<string> progressList = new List<string>();
			foreach (int key in levelProgress.Keys)
			{
				progressList.Add(key.ToString());
				progressList.Add(levelProgress[key].ToString());
			}
			userProfileMgr.AddKeyPairConfig(heroKey + "_LevelProgress", string.Join(",", progressList.ToArray()));
		}
	}

	public void SaveBounsStage()
	{
		userProfileMgr.ResetListConfig(heroKey + "_BounsStages");
		for (int i = 0; i < bounsStages.Count; i++)
		{
			userProfileMgr.AddListConfig(heroKey + "_BounsStages", bounsStages[i].ToString());
		}
	}

	/// <summary>
	/// Writes through Manager.UserProfileManager, not the manager passed to the constructor. When
	/// more skills are selected than spSlotLimit allows, it returns false and stores nothing.
	/// </summary>
	public bool SaveSelectedSP()
	{
		UserProfileManager userProfileMgr = Manager.UserProfileManager;
		if (this.spSlotLimit < this.selectedSP.Count){
			Debug.Log("selected sp > slot limit");
			return false;
		}

		userProfileMgr.ResetListConfig(heroKey + "_SelectedSP");
		List<string> itemNameList = selectedSP;
		for (int j = 0; j < itemNameList.Count; j++)
		{
			userProfileMgr.AddListConfig(heroKey + "_SelectedSP", itemNameList[j]);
		}
		return true;
	}

	/// <summary>
	/// Rebuilds three lists. SummonList gets one entry per auto hero (its key, or "Lock" when its
	/// level is "-1"), then exactly MAX_SELECT_ARMY entries of selected units, padded with "Lock".
	/// selectedSummonArmy is then reread from the store so it matches that layout.
	/// </summary>
	public bool SaveSelectedArmy()
	{
		UserProfileManager userProfileMgr = Manager.UserProfileManager;
		if (this.summonLimit < this.selectedArmy.Count){
			Debug.Log("selected army > summonLimit");
			return false;
		}

		userProfileMgr.ResetListConfig(heroKey + "_SummonList");
		userProfileMgr.ResetListConfig(heroKey + "_AutoHeroSummonList");
		userProfileMgr.ResetListConfig(heroKey + "_ArmySummonList");
		
		foreach (KeyValuePair<string, ObjectLevelDefinition> kv in allAutoHeroLevel)
		{
			string key = kv.Key;
			ObjectLevelDefinition def = kv.Value;
			if (def.LevelNum != "-1")
			{
				userProfileMgr.AddListConfig(heroKey + "_AutoHeroSummonList", key);
				userProfileMgr.AddListConfig(heroKey + "_SummonList", key);
			}
			else
			{
				userProfileMgr.AddListConfig(heroKey + "_SummonList", "Lock");
			}
		}

		for (int i = 0; i < UserProfileManager.MAX_SELECT_ARMY; i++)
		{

			if (i < selectedArmy.Count)
			{
				userProfileMgr.AddListConfig(heroKey + "_ArmySummonList", selectedArmy[i]);
				userProfileMgr.AddListConfig(heroKey + "_SummonList", selectedArmy[i]);
			}
			else
			{
				userProfileMgr.AddListConfig(heroKey + "_SummonList", "Lock");
			}
		}
		selectedSummonArmy = userProfileMgr.GetListConfig(heroKey + "_SummonList");
		return true;
	}

	public void SaveSlotItemKey()
	{
		for (int i = 0; i < 2; i++) {
			userProfileMgr.ResetListConfig(heroKey + "_" + i + "_SlotItem");
		}
		// Reads slots by index from 0 to Count-1, so the dictionary keys must be 0 and 1 for the
		// indexer to succeed.
		for (int i = 0; i < slotItemKey.Count; i++) {
			for (int j = 0; j < slotItemKey[i].Count; j++) {
				userProfileMgr.AddListConfig(heroKey + "_" + i + "_SlotItem", slotItemKey[i][j]);
			}
		}
	}

	public void SaveInGameQty()
	{
		foreach (KeyValuePair<string, int> kv in inGameItemQty)
		{
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + kv.Key + "_ItemQty", kv.Value.ToString());
		}
	}

	public void SaveUsedItem()
	{
		userProfileMgr.ResetListConfig(heroKey + "_UsedItem");
		List<string> itemNameList = activatedItem;
		for (int j = 0; j < itemNameList.Count; j++)
		{
			userProfileMgr.AddListConfig(heroKey + "_UsedItem", itemNameList[j]);
		}
	}

	public void SaveBeforeGameItemQty()
	{
		foreach (KeyValuePair<string, int> kv in beforeGameItemQty)
		{
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + kv.Key + "_ItemQty", kv.Value.ToString());
		}
	}

	/// <summary>
	/// Writes only the currency values, under the same keys SaveUserProfile uses.
	/// </summary>
	public void SaveCoinsGem()
	{
		userProfileMgr.AddKeyPairConfig(heroKey + "_CoinTotal", coins.ToString());
		userProfileMgr.AddKeyPairConfig("GemTotal", gems.ToString());
	}

	/// <summary>
	/// A unit with no stored level gets level -1 from the configuration. A key repeated in keyList
	/// makes the Add throw.
	/// </summary>
	Dictionary<string, ObjectLevelDefinition> LoadUnitLevel(Configuration config, List<Definition> keyList)
	{
		Dictionary<string, ObjectLevelDefinition> unitLevelDictionary = new Dictionary<string, ObjectLevelDefinition>();
		for (int i = 0; i < keyList.Count; i++)
		{
			string levelString;
			levelString = userProfileMgr.GetKeyPairConfig(heroKey + "_" + keyList[i].Key);
			int lv = levelString == null ? -1 : int.Parse(levelString);
			ObjectLevelDefinition objectLevelDef = config.GetSpecificLevel(keyList[i].Key, lv);
			unitLevelDictionary.Add(keyList[i].Key, objectLevelDef);
		}
		return unitLevelDictionary;
	}


}
