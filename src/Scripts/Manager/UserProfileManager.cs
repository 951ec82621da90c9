/*
 * Wraps Unity PlayerPrefs as the game's saved profile: global settings, language, tutorial and
 * opening flags, PvP points and win/loss counts, visit and award dates, reward and achievement
 * lists, and per-hero state whose keys start with the hero key and "_". Many properties seed a
 * default into PlayerPrefs on first read and then read the stored value back, and some also cache
 * it in a field. Lists are stored as numbered keys (key plus a two-digit index) through
 * GetListConfig, AddListConfig and ResetListConfig; single values are stored as strings through
 * AddKeyPairConfig and GetKeyPairConfig. RestoreDefaultProfile rebuilds one hero's state from the
 * configurations held on Manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserProfileManager : MonoBehaviour {
	/// <summary>
	/// Base key names; per-hero values are stored under heroKey + "_" + one of these, and list keys
	/// also get a two-digit index appended.
	/// </summary>
	public const string KEY_ITEM_INVENTORY = "ItemInventory";
	public const string KEY_SLOT_ITEM = "SlotItem";
	public const string KEY_BEFORE_GAME_ITEM = "BeforeItem";
	public const string KEY_ITEM_QTY = "ItemQty";
	public const string KEY_USED_ITEM = "UsedItem";
	public const string KEY_SELECTED_SP = "SelectedSP";
	public const string KEY_SP_SLOT_LIMIT = "SPSlotLimit";
	public const string KEY_SELECTED_HERO = "SelectedHero";
	public const string KEY_SUMMON_KEY_LIST = "SummonList";
	public const string KEY_SELECT_ARMY_LIST = "ArmySummonList";
	public const string KEY_SELECT_AUTO_HERO_LIST = "AutoHeroSummonList";
	public const string KEY_AUTO_HERO_SLOT_LIMIT = "autoHeroSlotLimit";
	public const string KEY_SUMMON_SLOT_LIMIT = "summonSlotLimit";
	public const string KEY_MP_GENERATOR_LEVEL = "mpGeneratorLevel";
	public const string KEY_LEVEL_PROGRESS = "LevelProgress";
	public const string KEY_BOUNS_PROGRESS = "BounsStages";
	public const string KEY_CURRENT_DUNGEON = "CurrentDungeon";
	public const string KEY_COIN_TOTAL = "CoinTotal";
	public const string KEY_GEM_TOTAL = "GemTotal";
	public const string KEY_REALMONEY_TOTAL = "PaidMoneyTotal";
	public const string KEY_PVP_POINT = "PvpPoint";
	public const string KEY_PVP_WIN = "PvpWin";
	public const string KEY_PVP_LOSE = "PvpLose";
	public const string KEY_LASTPVPTIME = "LastPvpPointTime";
	public const string KEY_WATCHED_OPENING = "WatchedOpening";
	public const string KEY_WATCHED_BOUNS_STAGES_ANNOUNCE = "BounsStageAnnounce";
	public const string KEY_PASSED_TUTORIAL = "PassedTutorial";
	public const string KEY_WELCOME_GIFT = "WelcomeGift";
	public const string KEY_UNLOCK_NOTE_LEVEL = "UnlockNotificationLevel";
	public const string KEY_UNLOCK_NOTE_DUNGEON = "UnlockNotificationDungeon";
	public const string KEY_SFX_VOLUME = "SFXVolume";
	public const string KEY_BGM_VOLUME = "BGMVolume";
	public const string KEY_AUTO_LOGIN = "AutoLogin";
	public const string KEY_LANGUAGE = "GameLanguage";
	public const string KEY_PENDING_REWARD = "pReward";
	public const string KEY_RECEIVED_REWARD = "rReward";
	public const string KEY_DUNGEON_UNLOCK = "DungeonUnlock";
	public const string KEY_NEW_DUNGEON = "NewDungeon";
	public const string KEY_RATING_POPUP_PERCENTAGE = "RatingPopupPercentage";
	public const string KEY_ACH_LIST = "AchList";

	public const int MAX_SELECT_ARMY = 5;
	
	/// <summary>
	/// Highest list index cleared by ResetListConfig (indices 00 to 127).
	/// </summary>
	private const int MAX_LIST_COUNT = 128;

	// [ PVP ]
	public const bool ENABLE_PVP = true;
	public const int PVP_POINT_INTERVAL = 30;			// in minutes ( how long before each increaes )
	public const int PVP_POINT_MAX = 90;
	/// <summary>
	/// Cost checked by EnoughPvpPoint.
	/// </summary>
	public const int PVP_POINT_CONSUME = 30;
	

	/// <summary>
	/// The first read stores today's date as three int keys, and later reads rebuild a DateTime
	/// from them, so the value stays fixed at the day it was first read.
	/// </summary>
	public System.DateTime FirstVisitTime
	{
		get {
			const string k_FirstVisitYear = "FirstVisitYear";
			const string k_FirstVisitMonth = "FirstVisitMonth";
			const string k_FirstVisitDay = "FirstVisitDay";
	        System.DateTime today = System.DateTime.Today;
	        if (!PlayerPrefs.HasKey(k_FirstVisitYear) || !PlayerPrefs.HasKey(k_FirstVisitMonth) || !PlayerPrefs.HasKey(k_FirstVisitDay)) {
	            PlayerPrefs.SetInt(k_FirstVisitYear, today.Year);
	            PlayerPrefs.SetInt(k_FirstVisitMonth, today.Month);
	            PlayerPrefs.SetInt(k_FirstVisitDay, today.Day);
	        }
	        int year = PlayerPrefs.GetInt(k_FirstVisitYear), 
	        		month = PlayerPrefs.GetInt(k_FirstVisitMonth), 
	        		day = PlayerPrefs.GetInt(k_FirstVisitDay);
	        System.DateTime firstDate = new System.DateTime(year, month, day);
	        return firstDate;
	    }
		
	}

	/// <summary>
	/// Gets the Day of gift.
	/// </summary>
	/// <value>The day visited.</value>
	public int DayVisited 
	{
		// Counts the first visit day as 1: a first visit on the 3rd read on the 5th gives 2 + 1 =
		// 3.
		get { return (System.DateTime.Today - FirstVisitTime).Days + 1; }
	}

	public System.DateTime FirstAwardDayTime
	{
		get
		{
			const string firstAwardYearKey		= "FirstAwardYear";
			const string firstAwardMonthKey		= "FirstAwardMonth";
			const string firstAwardDayKey		= "FirstAwardDay";

			System.DateTime today = System.DateTime.Today;
			if (!PlayerPrefs.HasKey(firstAwardYearKey) || 
				!PlayerPrefs.HasKey(firstAwardMonthKey) || 
				!PlayerPrefs.HasKey(firstAwardDayKey)) 
			{
				// With no stored award date, the default is fifty years before today, so the date
				// starts far in the past instead of today.
				System.DateTime longAgo = today.AddYears(-50);
				PlayerPrefs.SetInt(firstAwardYearKey , longAgo.Year);
				PlayerPrefs.SetInt(firstAwardMonthKey , longAgo.Month);
				PlayerPrefs.SetInt(firstAwardDayKey , longAgo.Day);
			}
			
			int year = PlayerPrefs.GetInt(firstAwardYearKey), 
			month = PlayerPrefs.GetInt(firstAwardMonthKey), 
			day = PlayerPrefs.GetInt(firstAwardDayKey);
			
			System.DateTime firstDate = new System.DateTime(year, month, day);
			return firstDate;
		}
		set
		{
			const string firstAwardYearKey		= "FirstAwardYear";
			const string firstAwardMonthKey		= "FirstAwardMonth";
			const string firstAwardDayKey		= "FirstAwardDay";

			PlayerPrefs.SetInt(firstAwardYearKey , value.Year);
			PlayerPrefs.SetInt(firstAwardMonthKey , value.Month);
			PlayerPrefs.SetInt(firstAwardDayKey , value.Day);
		}
	}

	private const string LastAwardDayKey		= "LastAwardDay";

	public int LastAwardDay
	{
		get
		{
			// Reads 0 until a value has been set.
			return PlayerPrefs.GetInt(LastAwardDayKey , 0);
		}
		set
		{
			PlayerPrefs.SetInt(LastAwardDayKey , value);
		}
	}


	public string LastVersion {
		get 
		{
			// Seeds the key with Manager.Version on the first read, so until the setter runs the
			// stored value equals Manager.Version.
			if(!PlayerPrefs.HasKey("appVersion"))
			{
				PlayerPrefs.SetString("appVersion" , Manager.Version);
			}

			return PlayerPrefs.GetString("appVersion");
		}
		
		set 
		{
			PlayerPrefs.SetString("appVersion" , value);
		}
	}
	
	
	public bool ArgeePolicy {
		get 
		{
			if(!PlayerPrefs.HasKey("ArgeePolicy"))
			{
				PlayerPrefs.SetInt("ArgeePolicy", 0);
			}
			// Stored as an int where only 1 reads as true.
			return PlayerPrefs.GetInt("ArgeePolicy") == 1;
		}
		set 
		{
			PlayerPrefs.SetInt("ArgeePolicy" , value ? 1 : 0);
		}
	}




	/// <summary>
	/// -1 marks "not loaded yet"; the first get reads PlayerPrefs, defaulting to 1.0, and the
	/// setter writes only when the value differs from the cached one.
	/// </summary>
	float ratingPopupPercentrage = -1f;
	public float RatingPopupPercentage
	{
		get {
			if(ratingPopupPercentrage < 0)
			{
				ratingPopupPercentrage = PlayerPrefs.GetFloat(KEY_RATING_POPUP_PERCENTAGE , 1.0f);
			}
			return ratingPopupPercentrage;
		}
		set 
		{
			if(value != ratingPopupPercentrage)
			{
				ratingPopupPercentrage = value;
				PlayerPrefs.SetFloat(KEY_RATING_POPUP_PERCENTAGE , ratingPopupPercentrage);
			}
		}
	}


	bool receivedWelcomeGift;
		
	public bool ReceivedWelcomeGift {
		get {
			if (!PlayerPrefs.HasKey(KEY_WELCOME_GIFT)) {
				receivedWelcomeGift = false;
				AddKeyPairConfig(KEY_WELCOME_GIFT, "0");
			} else {
				// Stored as the strings "0" and "1" through AddKeyPairConfig, unlike the int-based
				// flags further down.
				receivedWelcomeGift = GetKeyPairConfig(KEY_WELCOME_GIFT) == "1" ? true : false;
			}
			
			return receivedWelcomeGift;
		}
		set {
			receivedWelcomeGift = value;
			AddKeyPairConfig(KEY_WELCOME_GIFT, receivedWelcomeGift ? "1" : "0");
		}
	}

	private List<string> pRewardList;
	public List<string> PendRewardList
	{
		get{
			// Reloads from PlayerPrefs whenever the cached list is null or empty. It returns the
			// cached list itself, so edits made to it in place reach PlayerPrefs only when the
			// list is assigned back through the setter.
			if(pRewardList == null || pRewardList != null && pRewardList.Count == 0){
				pRewardList = GetListConfig(KEY_PENDING_REWARD);	
			}
			return pRewardList;
		}
		set{
			// The setter clears the numbered keys and rewrites every entry from index 00 in list
			// order.
			pRewardList = value;
			ResetListConfig(KEY_PENDING_REWARD);

			for(int i = 0 ; i < pRewardList.Count ; ++i){
				AddListConfig(KEY_PENDING_REWARD, pRewardList[i]);
			}
		}
	}
	
	private List<string> rRewardList;
	public List<string> RecRewardList
	{
		get{
			// Same caching and storage rules as PendRewardList, under KEY_RECEIVED_REWARD.
			if(rRewardList == null || rRewardList != null && rRewardList.Count == 0){
				rRewardList = GetListConfig(KEY_RECEIVED_REWARD);
			}
			return rRewardList;
		}
		set{
			rRewardList = value;
			ResetListConfig(KEY_RECEIVED_REWARD);
			
			for(int i = 0 ; i < rRewardList.Count ; ++i){
				AddListConfig(KEY_RECEIVED_REWARD, rRewardList[i]);
			}
		}
	}
	
	// [ PVP ]
	float pvpPoint;
	

	System.DateTime lastGetPvpPoint;

	public float PvpPoint 
	{
		get { 
			// A missing key starts at PVP_POINT_MAX. Points are stored as an int and clamped to
			// 0..90 on both read and write, so setting 120.7 stores 90 and setting 45.9 stores 45.
			if(!PlayerPrefs.HasKey(KEY_PVP_POINT)) {
				pvpPoint = PVP_POINT_MAX;
				PlayerPrefs.SetInt(KEY_PVP_POINT , PVP_POINT_MAX);
			}
			
			pvpPoint = PlayerPrefs.GetInt(KEY_PVP_POINT);
			
			pvpPoint = System.Math.Min(PVP_POINT_MAX, pvpPoint);
			pvpPoint = System.Math.Max(0, pvpPoint);
			
			return pvpPoint;
		} 
		set { 
			pvpPoint = System.Math.Min(PVP_POINT_MAX, (int)value);
			pvpPoint = System.Math.Max(0, pvpPoint);
			
			PlayerPrefs.SetInt(KEY_PVP_POINT , (int)pvpPoint);
		}
	}
	
	/// <summary>
	/// -1 means not yet parsed. The first read parses the stored string and caches it;
	/// SavePVPRecord and RestoreGameConfig update this field together with the stored value.
	/// </summary>
	int pvpWin = -1;
	
	public int PVPRecordWin{
		
		get {
			if (!PlayerPrefs.HasKey(KEY_PVP_WIN)) {
				pvpWin = 0;
				AddKeyPairConfig(KEY_PVP_WIN, "0");
				return 0;
			}
			if(pvpWin == -1) pvpWin = int.Parse(GetKeyPairConfig(KEY_PVP_WIN));
			 
			return pvpWin;
		}
	}
	
	int pvpLose = -1;
		
	public int PVPRecordLose{
	
		get {
			if (!PlayerPrefs.HasKey(KEY_PVP_LOSE)) {
				pvpLose = 0;
				AddKeyPairConfig(KEY_PVP_LOSE, "0");
				return 0;
			}
			if(pvpLose == -1) pvpLose = int.Parse(GetKeyPairConfig(KEY_PVP_LOSE));
			return pvpLose;
		}
	}
	
	
	PVPProfile pvpProfile;
	PVPProfile enemyProfile;
	
	public PVPProfile PvpProfile
	{
		get {
			// Rebuilt when it is null or when its HeroKey no longer matches the selected hero,
			// which also discards any profile assigned through the setter.
			if (pvpProfile == null) {
				pvpProfile = new PVPProfile(true);
				Debug.Log("++ create new player pvpProfile " + pvpProfile.PlayerName);
			}
			else if (pvpProfile.HeroKey != GetSelectedHero())
			{
				pvpProfile = new PVPProfile(true);
			}
			
			return pvpProfile;
		}
		set {
			pvpProfile = value;
			Debug.Log("-- set player pvpProfile " + pvpProfile.PlayerName + " " + pvpProfile.PlayerPic);
		}
	}
	
	public PVPProfile EnemyProfile
	{
		get {
			if (enemyProfile == null) {
				// Built once with the second constructor flag, then kept until it is replaced
				// through the setter.
				enemyProfile = new PVPProfile(true, true);
				Debug.Log("-- create new enemy pvpProfile " + enemyProfile.PlayerName);
			}
			
			return enemyProfile;
		}
		set {
			enemyProfile = value;
			Debug.Log("-- set enemy pvpProfile " + enemyProfile.PlayerName + " " + enemyProfile.PlayerPic);
		}
	}
	
	public PVPProfile ReloadPVPProfile()
	{
		pvpProfile = new PVPProfile(true);
		return pvpProfile;
	}
	
	
	// ----------------------------------------------------
	// Reload the selected UserProfile
	public void ReloadUserProfile()
	{
		// Forwards to the cached userProfile, which GetSelectedProfile must have created first.
		userProfile.ReloadUserProfile();
	}

	GameLanguage currentLang;
	
	/// <summary>
	/// Only when no language is stored does this query java.util.Locale through AndroidJavaClass.
	/// Language "zh" with country "CN" becomes "zh_CN" (Simplified), while any other "zh" maps to
	/// Traditional. Codes that are not listed fall back to zh_Hans. The chosen value is saved
	/// through CurrentLanguage and also pushed to Localization.
	/// </summary>
	void Awake ()
	{
		const string CLASS = "java.util.Locale";
		const string GETDEFAULT = "getDefault";
		const string GETLANGUAGE = "getLanguage";
		const string GETCOUNTRY = "getCountry";

		if(string.IsNullOrEmpty(PlayerPrefs.GetString(KEY_LANGUAGE)))
		{
			Debug.Log("UserProfileManager Awake DO NOT HAS KEY_LANGUAGE");
			var locale = new AndroidJavaClass(CLASS);
			AndroidJavaObject currentLocal = locale.CallStatic<AndroidJavaObject>(GETDEFAULT);
			string Language = currentLocal.Call<string>(GETLANGUAGE);
			if (Language == "zh" && currentLocal.Call<string>(GETCOUNTRY) == "CN")
				Language = "zh_CN";
			// Releases the Java-side references held by the two wrapper objects.
			currentLocal.Dispose();
			locale.Dispose();

			switch (Language)
			{
				case "en_CA":
				case "en":
				case "it":
				case "it_IT":
				case "en_GB":
				case "en_US":
					CurrentLanguage = GameLanguage.English;
					break;
				case "fr":
				case "fr_FR":
				case "fr_CA":
					CurrentLanguage = GameLanguage.French;
					break;
				case "zh_CN":
					CurrentLanguage = GameLanguage.zh_Hans;
					break;
				case "zh_TW":
				case "zh":
					CurrentLanguage = GameLanguage.zh_Hant;
					break;
				case "de":
				case "de_DE":
					CurrentLanguage = GameLanguage.German;
					break;
				case "ja_JP":
				case "ja":
					CurrentLanguage = GameLanguage.Japanese;
					break;
				case "ko_KR":
				case "ko":
					CurrentLanguage = GameLanguage.Korean;
					break;
				default:
                    CurrentLanguage = GameLanguage.zh_Hans;
					break;
			}
	        // Localization receives the enum member name, the same string CurrentLanguage stores.
	        Localization.instance.currentLanguage = System.Enum.GetName(typeof(GameLanguage), CurrentLanguage);
		}
	}
	
	// Use this for initialization
	public void Start () {

	}

	int gameLevel;

	public int GetGameLevel() 
	{
		// Seeds level 1 on the first read.
		if(!PlayerPrefs.HasKey("gameLevel")) {
			PlayerPrefs.SetInt("gameLevel" , 1);
		}
		return PlayerPrefs.GetInt("gameLevel");
	}
	
	public void SetGameLevel(int gLevel) {
		PlayerPrefs.SetInt("gameLevel", gLevel);
	}
	
	string selectedHeroKey;
	public string GetSelectedHero()
	{
		// Cached after the first read; a missing key seeds "Hero1". SetSelectedHero updates the
		// cache and the stored value together.
		if(Utils.IsEmpty(selectedHeroKey))
		{
			if(!PlayerPrefs.HasKey(KEY_SELECTED_HERO)) {
				selectedHeroKey = "Hero1";
				PlayerPrefs.SetString(KEY_SELECTED_HERO, selectedHeroKey);
			}
			selectedHeroKey = PlayerPrefs.GetString(KEY_SELECTED_HERO);
		}

		return selectedHeroKey;
	}
	
	public void SetSelectedHero(string hero)
	{
		selectedHeroKey = hero;
		PlayerPrefs.SetString(KEY_SELECTED_HERO, hero);	
	}
	
	UserProfile userProfile;
	
	public UserProfile GetSelectedProfile() 
	{
		// Reuses the cached profile while its HeroKey matches the selected hero; after
		// SetSelectedHero switches heroes, the next call builds a new UserProfile.
		if(userProfile != null && userProfile.HeroKey.Equals(GetSelectedHero()))
			return userProfile;
		
		userProfile = new UserProfile(this, GetSelectedHero());
		return userProfile;
	}
	
	
	/// <summary>
	/// Unlock marks are stored as "1" for unlocked and "-1" for locked, keyed heroKey + "_" + unit
	/// key.
	/// </summary>
	public void RestoreDefaultProfile(string heroKey) 
	{
		Debug.Log("Start restore " + heroKey + " profile");
		
		AddKeyPairConfig(heroKey + "_" + heroKey, "1");	// unlock at first, in case it was removed from config.
		
		ArmyUnitConfiguration aunitConfig = Manager.ArmyUnitConfig;
		EnvUnitConfiguration envConfig = Manager.EnvUnitConfig;
		SpecialAttackConfiguration spConfig = Manager.SpConfig;
		ItemConfiguration itemConfig = Manager.ItemConfig;
		
		
		ResetListConfig(heroKey + "_" + KEY_SELECTED_SP);
		List<Definition> spList = spConfig.GetHeroSPList(heroKey);
		for(int i = 0 ; i < spList.Count ; ++i) 
		{
			// Special attacks whose Default attribute is "1" are both selected and unlocked; all
			// others are locked.
			if(spList[i].AttributeMap["Default"] != null
				&& spList[i].GetAttributeValue("Default").Equals("1"))
			{
				AddListConfig(heroKey + "_" + KEY_SELECTED_SP, spList[i].Key);
				AddKeyPairConfig(heroKey + "_" + spList[i].Key, "1");
			}
			else 
			{
				AddKeyPairConfig(heroKey + "_" + spList[i].Key, "-1");
			}
		}
		
		 
		ResetListConfig(heroKey + "_" + KEY_SELECT_AUTO_HERO_LIST);
		List<Definition> autoHeroList = Extensions.ArrayToList(aunitConfig.GetAutoHeroList());
		// Every auto hero starts locked.
		for(int i = 0 ; i < autoHeroList.Count ; ++i)
				AddKeyPairConfig(heroKey + "_" + autoHeroList[i].Key, "-1");
		
		
		ResetListConfig(heroKey + "_" + KEY_SELECT_ARMY_LIST);
		ResetListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST);
		
		List<Definition> summonUnitList = Extensions.ArrayToList(aunitConfig.GetSummonableUnitList());
		summonUnitList.AddRange(Extensions.ArrayToList(envConfig.EnvUnitList));
	
		for(int i = 0 ; i < summonUnitList.Count ; ++i)
		{
			// Units unlock only when unlockLevel is present and at most 1; a null unlockLevel
			// leaves the unit locked.
			if(summonUnitList[i].AttributeMap["unlockLevel"] != null 
				&& int.Parse((string)summonUnitList[i].AttributeMap["unlockLevel"]) <= 1) 
			{
				AddKeyPairConfig(heroKey + "_" + summonUnitList[i].Key, "1");
			}
		 	else 
			{
				AddKeyPairConfig(heroKey + "_" + summonUnitList[i].Key, "-1");
			}
		}

		//It will fix the problem that the player restart the game at Dungeon 10 will not unlock base issue
		Definition baseDef = Manager.EnvUnitConfig.BaseDef;
		AddKeyPairConfig(heroKey + "_" + baseDef.Key, "1");
		
		AddKeyPairConfig(heroKey + "_" + KEY_MP_GENERATOR_LEVEL, "1");
		AddKeyPairConfig(heroKey + "_" + KEY_SUMMON_SLOT_LIMIT, "1");
		AddKeyPairConfig(heroKey + "_" + KEY_AUTO_HERO_SLOT_LIMIT, "-1");
		AddKeyPairConfig(heroKey + "_" + KEY_SP_SLOT_LIMIT, "1");
		
		// GetKeyPairConfig returns null for a missing key, so this deletes the level progress only
		// if it exists.
		if(GetKeyPairConfig(heroKey + "_" + KEY_LEVEL_PROGRESS) != null)
		{
			RemoveKeyPairConfig(heroKey + "_" + KEY_LEVEL_PROGRESS);
		}
		
		AddKeyPairConfig(heroKey + "_" + KEY_CURRENT_DUNGEON, "1");
		
		AddKeyPairConfig(heroKey + "_" + KEY_COIN_TOTAL , "0");
		
		ResetListConfig(heroKey + "_" + KEY_USED_ITEM);
		ResetListConfig(heroKey + "_" + KEY_BEFORE_GAME_ITEM);
		
		// Clears slot lists 0 and 1. Slot 0 then gets the shared and PVE items, and slot 1 gets
		// only the shared items.
		for(int i = 0 ; i < 2 ; ++i) 
			ResetListConfig(heroKey + "_" + i + "_" + KEY_SLOT_ITEM);
		
		List<Definition> itemList = Extensions.ArrayToList(itemConfig.GetSharedInGameItemList());
		itemList.AddRange(Extensions.ArrayToList(itemConfig.GetPVEInGameItemList()));
		for(int i = 0 ; i < itemList.Count ; ++i) {
			AddListConfig(heroKey + "_0_" + KEY_SLOT_ITEM, itemList[i].Key);
		}
		
		itemList = Extensions.ArrayToList(itemConfig.GetSharedInGameItemList());
		for(int i = 0 ; i < itemList.Count ; ++i) {
			AddListConfig(heroKey + "_1_"+ KEY_SLOT_ITEM, itemList[i].Key);
		}
		
		// reset quantity
		itemList = Extensions.ArrayToList(itemConfig.GetPVPInGameItemList());
		itemList.AddRange(Extensions.ArrayToList(itemConfig.GetPVEInGameItemList()));
		itemList.AddRange(Extensions.ArrayToList(itemConfig.GetSharedInGameItemList()));
		for(int i = 0 ; i < itemList.Count ; ++i) {
			AddKeyPairConfig(heroKey + "_" + itemList[i].Key + "_" + KEY_ITEM_QTY, "0");
		}
		itemList = Extensions.ArrayToList(itemConfig.BeforeItemList);
		for(int i = 0 ; i < itemList.Count ; ++i) {
			// not in shop
			AddListConfig(heroKey + "_" + KEY_BEFORE_GAME_ITEM, itemList[i].Key);
			AddKeyPairConfig(heroKey + "_" + itemList[i].Key + "_" + KEY_ITEM_QTY, "0");
		}
		
		// auto sell or not
		ResetListConfig(heroKey + "_" + KEY_USED_ITEM);
		
		// unlock notification : level and dungeon
		AddKeyPairConfig(heroKey + "_" + KEY_UNLOCK_NOTE_LEVEL, "0");
		AddKeyPairConfig(heroKey + "_" + KEY_UNLOCK_NOTE_DUNGEON, "0");
		
		// Writes the global volume and auto-login values currently cached in fields; they are not
		// specific to this hero.
		SaveOptionSetting();
		
		
		// Temp summon list
		ResetListConfig(heroKey + "_" + KEY_SELECT_ARMY_LIST);
		AddListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST, "Lock");
		AddListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST, "Lock");
		AddListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST, "Lock");
		AddListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST, "Lock");	
		AddListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST, "Lock");
		AddListConfig(heroKey + "_" + KEY_SUMMON_KEY_LIST, "Lock");

		// Goes through the setter, which clears the stored pending rewards; that key is global and
		// has no hero prefix.
		PendRewardList = new List<string>();
		
		Debug.Log("Finish restore " + heroKey + " profile");
	}
	
	public void RestoreGameConfig()
	{
		// Resets the stored win and loss counts and their caches together, so the record getters
		// do not return stale numbers.
		AddKeyPairConfig(KEY_PVP_WIN, "0");
		AddKeyPairConfig(KEY_PVP_LOSE, "0");	
		pvpWin = pvpLose = 0;
	}

	public List<string> loadAchievementList() {		
		return GetListConfig(KEY_ACH_LIST);
	}

	public void SaveAchievement(List<string> achKeyList) {	
		Debug.Log("save SaveAchievement");

		// Clears the list and then rewrites it, keeping the order of achKeyList.
		ResetListConfig(KEY_ACH_LIST);
		for(int i = 0 ; i < achKeyList.Count ; ++i) {

			AddListConfig(KEY_ACH_LIST, achKeyList[i]);
		}	
	}
	

	public bool EnoughPvpPoint() 
	{
		// Reads through Manager.UserProfileManager. At least 30 points are needed, so 29 returns
		// false.
		return Manager.UserProfileManager.PvpPoint >= PVP_POINT_CONSUME;
	}
	
	public void SavePVPRecord(PlayerWinLose winLose) {
		if (winLose == PlayerWinLose.Win) {
			// The getter seeds and caches the count before it is incremented; any other
			// PlayerWinLose value leaves both counts unchanged.
			pvpWin = PVPRecordWin + 1;
			AddKeyPairConfig(KEY_PVP_WIN, pvpWin.ToString());
		} else if (winLose == PlayerWinLose.Lose) {
			pvpLose = PVPRecordLose + 1;
			AddKeyPairConfig(KEY_PVP_LOSE, pvpLose.ToString());
		}
	}
	
	/// <summary>
	/// Field starts at 0.5, but a missing key seeds 1.0, which is also the value RestoreSetting
	/// uses.
	/// </summary>
	float sfxVolume = 0.5f;
		
	public float SoundEffectVolume {
		get {
			if(!PlayerPrefs.HasKey(KEY_SFX_VOLUME)) {
				sfxVolume = 1.0f;
				PlayerPrefs.SetFloat(KEY_SFX_VOLUME, sfxVolume);
			}
			
			sfxVolume = PlayerPrefs.GetFloat(KEY_SFX_VOLUME);
			return sfxVolume;
		}
		set {
			sfxVolume = value;
			PlayerPrefs.SetFloat(KEY_SFX_VOLUME, sfxVolume);
		}
	}
	
	
	float bgmVolume = 0.5f;
	
	public float BackgroundMusicVolume {
		get {
			if(!PlayerPrefs.HasKey(KEY_BGM_VOLUME)) {
				bgmVolume = 0.5f;
				PlayerPrefs.SetFloat(KEY_BGM_VOLUME, bgmVolume);
			}
			
			bgmVolume = PlayerPrefs.GetFloat(KEY_BGM_VOLUME);
			return bgmVolume;
		}
		set {
			bgmVolume = value;
			PlayerPrefs.SetFloat(KEY_BGM_VOLUME, bgmVolume);
		}
	}
	
	bool autoLogin = true; 

	public bool PVPAutoLogin
	{
		get {
			if(!PlayerPrefs.HasKey(KEY_AUTO_LOGIN))
			{
				autoLogin = true;
				PlayerPrefs.SetInt(KEY_AUTO_LOGIN, autoLogin ? 1 : 0);	
			}

			autoLogin = PlayerPrefs.GetInt(KEY_AUTO_LOGIN) == 1;
			return autoLogin;
		}
		set {
			autoLogin = value;
			PlayerPrefs.SetInt(KEY_AUTO_LOGIN, autoLogin ? 1 : 0);
		}
	}
	
	public GameLanguage CurrentLanguage 
	{
		get {
			// An empty or missing value seeds zh_Hans. The stored name is parsed with Enum.Parse,
			// which throws if the name is not a GameLanguage member.
			if(string.IsNullOrEmpty(PlayerPrefs.GetString(KEY_LANGUAGE))) {
				currentLang = GameLanguage.zh_Hans;
				PlayerPrefs.SetString(KEY_LANGUAGE, System.Enum.GetName(typeof(GameLanguage), currentLang));
			}
			currentLang = (GameLanguage)System.Enum.Parse(typeof(GameLanguage), PlayerPrefs.GetString(KEY_LANGUAGE));
			
			return currentLang;
		}
		set {
			currentLang = value;
			PlayerPrefs.SetString(KEY_LANGUAGE, System.Enum.GetName(typeof(GameLanguage), currentLang));
		}
	}
	
	bool shouldActiveTutorial = false;
	
	public bool ActiveTutorial {
		get {
			
			// Until the tutorial is passed this always returns true and overwrites the field;
			// after that it returns the last value set, which starts as false.
			if(isPassedTutorial)
				return shouldActiveTutorial;
			
			
			shouldActiveTutorial = true;
			return shouldActiveTutorial;
		}
		set {
			shouldActiveTutorial = value;
		}
	}
	
	bool watchedBSAnnounce;
	
	public bool isWatchedBounsStageAnnounce {
		get {
			if(!PlayerPrefs.HasKey(KEY_WATCHED_BOUNS_STAGES_ANNOUNCE)) {
				watchedBSAnnounce = false;
				PlayerPrefs.SetInt(KEY_WATCHED_BOUNS_STAGES_ANNOUNCE, watchedBSAnnounce ? 1 : 0);	
			}

			watchedBSAnnounce = PlayerPrefs.GetInt(KEY_WATCHED_BOUNS_STAGES_ANNOUNCE) == 1;
			return watchedBSAnnounce;
		}
		set {
			watchedBSAnnounce = value;
			PlayerPrefs.SetInt(KEY_WATCHED_BOUNS_STAGES_ANNOUNCE, watchedBSAnnounce ? 1 : 0);
		}
	}
	
	
	bool watchedOpening;
	public bool isWatchedOpening {
		get {
			if(!PlayerPrefs.HasKey(KEY_WATCHED_OPENING)) {
				watchedOpening = false;
				PlayerPrefs.SetInt(KEY_WATCHED_OPENING, watchedOpening ? 1 : 0);	
			}
			
			watchedOpening = PlayerPrefs.GetInt(KEY_WATCHED_OPENING) == 1;
			return watchedOpening;
		}
		set {
			watchedOpening = value;
			PlayerPrefs.SetInt(KEY_WATCHED_OPENING, watchedOpening ? 1 : 0);
		}
	}
	
	bool passedTutorial;
	
	public bool isPassedTutorial {
		get {
			if(!PlayerPrefs.HasKey(KEY_PASSED_TUTORIAL)) {
				passedTutorial = false;
				PlayerPrefs.SetInt(KEY_PASSED_TUTORIAL, passedTutorial ? 1 : 0);	
			}
			
			passedTutorial = PlayerPrefs.GetInt(KEY_PASSED_TUTORIAL) == 1;
			return passedTutorial;
		}
		set {
			passedTutorial = value;
			PlayerPrefs.SetInt(KEY_PASSED_TUTORIAL, passedTutorial ? 1 : 0);
		}
	}
	
	public void RestoreSetting()
	{
		// Resets only the cached fields and then writes them through SaveOptionSetting.
		sfxVolume = 1.0f;
		bgmVolume = 0.5f;
		autoLogin = true;
		
		SaveOptionSetting();
	}
	
	public void SaveOptionSetting() 
	{
		PlayerPrefs.SetFloat(KEY_SFX_VOLUME, sfxVolume);
		PlayerPrefs.SetFloat(KEY_BGM_VOLUME, bgmVolume);
		PlayerPrefs.SetInt(KEY_AUTO_LOGIN, autoLogin ? 1 : 0);
	}
	
	/// <summary>
	/// Every value is stored as a string; exceptions are logged and swallowed, so a caller cannot
	/// tell that a write failed.
	/// </summary>
	public void AddKeyPairConfig(string key, string value) 
	{
		
		try 
		{
			PlayerPrefs.SetString(key, value);
		} 
		catch (System.Exception e) 
		{
			Debug.Log(e.Message);
		}
	}
	
	public void RemoveKeyPairConfig(string key) {		
		
		try {
			PlayerPrefs.DeleteKey(key);
		} catch (System.Exception e) {
			Debug.Log(e.Message);
		}
	}
	
	
	
	/// <summary>
	/// Returns null for a missing key; RestoreDefaultProfile uses this null to test whether a key
	/// exists.
	/// </summary>
	public string GetKeyPairConfig(string key) {
		
		if(!PlayerPrefs.HasKey(key)) 
		{
			return null;	
		}
		return PlayerPrefs.GetString(key); 
	}
	
	
	
	
	/// <summary>
	/// get the list of config, start with index 0.
	/// </summary>
	public List<string> GetListConfig(string key) {
		
		// Reads key+"00", key+"01" and so on, stopping at the first missing index, so a gap hides
		// every later entry.
		int i = 0;
		List<string> list = new List<string>();
		
		string k = key + i.ToString("00");
		
		while(PlayerPrefs.HasKey(k)) 
		{
			list.Add(PlayerPrefs.GetString(k));
			
			i++;
			k = key + i.ToString("00");
		}
		
		return list;
	}
	
	
	
	/// <summary>
	/// Add to config.
	/// </summary>
	/// <returns>The key the value was stored under.</returns>
	/// <param name="key">Key.</param>
	public string AddListConfig(string key, string value) {	
		
		// Writes to the first free index: after a reset and two adds, a third add goes to "02".
		// Past 99 the index has three digits, for example "100".
		int i = 0;
		string _key;
		do 
		{
			_key = key + i.ToString("00");
			i++;
		} while(PlayerPrefs.HasKey(_key));
		
		PlayerPrefs.SetString(_key, value);

		return _key;
	}
	
	
	/// <summary>
	/// Deletes indices 00 to 127 (MAX_LIST_COUNT); entries at 128 or higher remain.
	/// </summary>
	public void ResetListConfig(string key) {
		for(int i = 0 ; i < MAX_LIST_COUNT ; ++i) 
		{
			string _key = key + i.ToString("00");
			PlayerPrefs.DeleteKey(_key);
		}
	}
}
