/*
 * Creates, configures and tracks every unit in a match, and decides win, lose or draw from their
 * deaths. Start preloads prefabs, then spawns the home portal and hero. It then spawns the setup
 * for the play mode: PVE environment units and enemy portal, the PVP enemy side with network
 * hooks, or a FakePVP enemy side. Every spawn goes through the five-argument UnitSpawn, which
 * instantiates the prefab, applies level config, and registers the unit with the UnitCounter. That
 * counter is the shared state read by naming, positioning, summon checks and UnitDead. UnitDead
 * runs on each unit's destroy event, updates playerWinLose and raises winLoseHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitManager : MonoBehaviour {

	public const string RESOURCE_ENEMY_DIR = "Prefabs/Creatures/Enemies/Units/";
	public const string RESOURCE_ARMY_DIR = "Prefabs/Creatures/Allies/Units/";
	public const string RESOURCE_HERO_NAME = "Hero";
	public const string RESOURCE_CREATURE_NAME = "Creature";
	public const string RESOURCE_SUMMON_HERO_NAME = "Warrior";

	public const string KEY_PORTALA = "PortalA";
	public const string KEY_PORTALB = "U01";

	public const float ENEMY_SPAWN_X_POINT = 26.5f;
	public const float ARMY_SPAWN_X_POINT = 3.0f;
	/// <summary>
	/// Upper bound of the random offset added to a lane's base y in GetNextSpawnPosition.
	/// </summary>
	private const float LANES_DIFF = 0.1f;

	/// <summary>
	/// Passed to the UnitCounter constructor in Start.
	/// </summary>
	private string[] SUMMON_HERO_KEY = {"B01", "B02", "B03"};
	/// <summary>
	/// Base y per lane, indexed by the integer value of the parsed Lanes enum, so that enum's
	/// values must stay within 0..2.
	/// </summary>
	private float[] LANES_Position = {0.31f, 0.45f, 0.65f};

	private UnitCounter unitCounter;
	private DataSyncManager dataSyncManager;
	public UnitCounter UnitCounter { get { return this.unitCounter; } set { this.unitCounter = value; } }

	[SerializeField] private InGamePanel inGamePanel;
	[SerializeField] private ProgressBar progressBar;

	private EnvManager envManager;
	private DropItemsManager dropItemManager;
	private ItemManager itemManager;

	private WaveResolver waveResolver;
	private UserProfile userProfile;
	/// <summary>
	/// Prefabs loaded in UnitPreload, keyed by definition key; UnitSpawn falls back to
	/// Resources.Load for keys not in here.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> preloadedUnit;

	[SerializeField] private GameObject playerObjectParent = null;
	[SerializeField] private GameObject enemyObjectParent = null;

	public event WinLoseHandler winLoseHandler;
	public event ItemEventHandler itemEventHandler;

	private PlayerWinLose playerWinLose;

	/// <summary>
	/// When already true before Start runs, all spawning in Start is skipped and only the GameStart
	/// item event is raised.
	/// </summary>
	private bool isSummonedFinish = false;
	public bool IsSummonedHero { get { return this.isSummonedFinish; } set { this.isSummonedFinish = value; } }

	private Hero summonedHero = null;
	public Hero SummonedHero { get { return this.summonedHero; } set { this.summonedHero = value; } }

	private Hero summonedEnemyHero = null;
	public Hero SummonedEnemyHero { get { return this.summonedEnemyHero; } set { this.summonedEnemyHero = value; } }

	/// <summary>
	/// SP list handed to SpConfig by HeroSpawn; it is reassigned before each hero spawn, so it must
	/// hold the owning side's list at that moment.
	/// </summary>
	private List<string> heroEquirpSP = null;

	private List<string> availableSummonList = null;
	public List<string> AvailableSummonList { get { return this.availableSummonList;} set { this.availableSummonList = value; } }

	private Character homePortal = null;
	public Character HomePortal { get { return this.homePortal; } set { this.homePortal = value; } }

	private Character enemyPortal = null;
	public Character EnemyPortal { get { return this.enemyPortal; } set { this.enemyPortal = value; } }

	private bool tutorialMode = false;

	/// <summary>
	/// -1 means the level has no kill target; otherwise UnitDead declares a win once the player's
	/// kill list reaches this count.
	/// </summary>
	private int killTargetCount = -1;
  public ProgressBar ProgressBar { get { return progressBar; } set { progressBar = value; } }
	// Use this for initialization
	public void Start () {

	tutorialMode = Manager.UserProfileManager.ActiveTutorial;


		// Components are fetched and the item listener subscribed before any spawn, because
		// HeroSpawn and UnitSpawn raise itemEventHandler without a null check.
		envManager = this.GetComponent<EnvManager>();
		waveResolver = this.GetComponent<WaveResolver>();
		dropItemManager = this.GetComponent<DropItemsManager>();
		itemManager = this.GetComponent<ItemManager>();
		itemEventHandler += itemManager.ItemEventListener;
		ReviveManager reviveManager = this.GetComponent<ReviveManager>();

		playerObjectParent = GameObject.Find("Unit/Player");
		enemyObjectParent = GameObject.Find("Unit/Enemy");

		// The counter and profile must exist before UnitPreload and the spawns below, which read
		// both.
		unitCounter = new UnitCounter(SUMMON_HERO_KEY);
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		availableSummonList = userProfile.SelectedArmy;

		if(!isSummonedFinish)
		{
			// Must precede the first UnitSpawn, which indexes preloadedUnit.
			UnitPreload();

			Definition portal = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALA);

			homePortal = UnitSpawn(KEY_PORTALA, portal, new Vector3(ARMY_SPAWN_X_POINT, 0, 2500), UnitOwner.Player, false).GetComponentInChildren<Character>();
			homePortal.isMainUnit = true;

			// Set before HeroSpawn so the player's hero is configured with the player's SP list.
			heroEquirpSP = userProfile.SelectedSP;

			string heroKey = userProfile.IngameHeroKey;

			summonedHero = HeroSpawn(heroKey, new Vector3(ARMY_SPAWN_X_POINT, 0.3f, 0));
			// Outside the bonus stage, the home portal or the hero reaching its pre-death event
			// hands control to the revive process.
			if (userProfile.CurrentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE) {	

				homePortal.beforeDeadEvent += reviveManager.StartReviveProcess;

				summonedHero.beforeDeadEvent += reviveManager.StartReviveProcess;
			}

			switch(userProfile.GameMode) {
				case GamePlayMode.PVE:
				{
					if (!tutorialMode) {

					ArrayList summonEnvList = Manager.EnvUnitConfig.EnvUnitList;
					for(int i = 0; i < summonEnvList.Count; i++) {

						portal = (Definition)summonEnvList[i];

						// An army level of "-1" skips this environment unit; otherwise summonCount
						// copies are spawned. Each copy reads attributes spawnPos01, spawnPos02
						// and so on from the spawnPos child, each as "x,y,z"; for example, count 2
						// reads the first two.
						if(userProfile.AllArmyLevel[portal.Key].LevelNum != "-1") {
							int count = int.Parse(portal.GetAttributeValue("summonCount"));

							Definition spawnPointPos = (Definition)portal.ChildObjectMap["spawnPos"];

							for(int j = 0; j < count; j++)
							{
								string[] pos = ((string)spawnPointPos.AttributeMap["spawnPos" + (j+1).ToString("00")]).Split(',');
								float x = float.Parse(pos[0]);
								float y = float.Parse(pos[1]);
								float z = float.Parse(pos[2]);

								Vector3 spawnPos = new Vector3(x, y, z);
								UnitSpawn(GetNextSummonUnitName(UnitOwner.Player, portal.Key), portal, spawnPos, UnitOwner.Player, false);
							}
						}
					}
					}

					// The enemy portal's spawn name is KEY_PORTALB; UnitSpawn and UnitDead both
					// recognise it by that name.
					portal = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALB);
					enemyPortal = UnitSpawn(KEY_PORTALB, portal, new Vector3(27f, 0, 0), UnitOwner.Enemy, false).GetComponentInChildren<Character>();

					LevelDefinition currentLevel = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
					string killCountStr = null;
					// A level without a killCount preset leaves killTargetCount at -1.
					if(currentLevel.PresetSetting.TryGetValue("killCount", out killCountStr))
					{
						killTargetCount = int.Parse(killCountStr);
					}

					break;
				}
				case GamePlayMode.PVP:
				{
					SetupPVP();

					// Only PVP listens for remote summon requests; they are answered by
					// HandleRequestSummonUnit.
					Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestSummonUnit;
					break;
				}
				case GamePlayMode.FakePVP:
				{
					// Same enemy-side setup as SetupPVP, without any network subscription or data
					// sync component.
					portal = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALA);

					UnitSpawn(KEY_PORTALA, portal, envManager.ConvertPositionToOtherSide(UnitOwner.Player, new Vector3(1.75f, 0, 2500)), UnitOwner.Enemy, false);

					waveResolver.enabled = false;
					PVPProfile pvpProfile = Manager.UserProfileManager.EnemyProfile;

					heroEquirpSP = pvpProfile.SelectedSP;

					summonedEnemyHero = HeroSpawn(pvpProfile.HeroKey, envManager.ConvertPositionToOtherSide(UnitOwner.Player, new Vector3(3, 0, 1)), UnitOwner.Enemy);
					break;
				}
			}

			isSummonedFinish = true;

			Debug.Log("Finish load UnitManager ");
		}

		itemEventHandler(GameEventType.GameStart, this, null);

	}

	/// <summary>
	/// Spawns the mirrored enemy portal and enemy hero, then splits by network role. The host keeps
	/// the enemy hero's target at its spawn point and enables DataSyncManager, which UnitDead later
	/// uses to sync deaths. A client stops syncing its own hero's position and adds a client sync
	/// component instead.
	/// </summary>
	void SetupPVP()
	{
		Definition portal = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALA);

		UnitSpawn(KEY_PORTALA, portal, envManager.ConvertPositionToOtherSide(UnitOwner.Player, new Vector3(1.75f,0,2500)), UnitOwner.Enemy, false);

		waveResolver.enabled = false;
		PVPProfile pvpProfile = Manager.UserProfileManager.EnemyProfile;

		// Switched to the opponent's SP list before the enemy hero spawns.
		heroEquirpSP = pvpProfile.SelectedSP;

		summonedEnemyHero = HeroSpawn(pvpProfile.HeroKey, envManager.ConvertPositionToOtherSide(UnitOwner.Player, new Vector3(3, 0, 1)), UnitOwner.Enemy);

		Manager.PhotonNetworkManager.CustomEventHandler += summonedEnemyHero.HandleRequestSpecialAttack;

		if (Manager.PhotonNetworkManager.IsHost()) {

			summonedEnemyHero.TargetPos = summonedEnemyHero.transform.position;
			dataSyncManager = this.GetComponent<DataSyncManager>();
			dataSyncManager.enabled = true;
		}
		else {
			summonedHero.SyncPosition = false;
			//enemy hero sync from server
			this.gameObject.AddComponent<DataSyncManagerClient>();
		}
	}

	public Hero HeroSpawn(string key, Vector3 spawnPosition)
	{
		return HeroSpawn(key, spawnPosition, UnitOwner.Player);
	}

	public Hero HeroSpawn(string key, Vector3 spawnPosition, UnitOwner owner)
	{
		// The definition is looked up by the raw key, but the spawn name carries the "Hero_"
		// prefix.
		string unitDefKey = "Hero_" + key;
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);

		GameObject heroObj = UnitSpawn(unitDefKey, unitDef, spawnPosition, owner, false);
		// UnitSpawn can return null when instantiation fails inside its try block; the hero is
		// then not configured and null is returned.
		if(heroObj == null)
			return null;

		Hero hero = heroObj.GetComponentInChildren<Hero>();
		hero.HeroKey = key;
		hero.isMainUnit = true;

		// Uses whatever heroEquirpSP holds now, which is why callers set it first.
		Manager.SpConfig.SetupConfig(unitDef, hero, heroEquirpSP);

		itemEventHandler(GameEventType.HeroSummon, this, Utils.Hash("Hero", hero, "UnitDef", unitDef));

		return hero;
	}

	//spawn single unit
	public GameObject UnitSpawn(string summonKey)
	{
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKey);
		String spawnName = GetNextSummonUnitName(UnitOwner.Player, unitDef.Key);

		return UnitSpawn(spawnName, unitDef, GetNextSpawnPosition(unitDef, UnitOwner.Player), UnitOwner.Player, true);
	}

	public GameObject UnitSpawn(string summonKey, Vector3 position, UnitOwner owner)
	{
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKey);

		return UnitSpawn(unitDef, position, owner, true);
	}

	public GameObject UnitSpawn(Definition unitDef, Vector3 position, UnitOwner owner, bool summonEffect)
	{
		string spawnName = GetNextSummonUnitName(owner, unitDef.Key);

		return UnitSpawn(spawnName, unitDef, position, owner, summonEffect);
	}

	/// <summary>
	/// Instantiates the unit from the preloaded prefab when present, else loads it from its
	/// resource path. It then names, positions and types the unit, and configures it by owner.
	/// Player units take a level from the profile and spend the player's MP. PVE enemies get drop,
	/// progress and wave hooks. PVP or FakePVP enemies are mirrored, put on enemy layers and spend
	/// enemy MP. Every spawned unit is registered with the counter and wired to UnitDead. Returns
	/// the object, which may be null or only partly set up if an ArgumentException was caught.
	/// </summary>
	public GameObject UnitSpawn(string spawnName, Definition unitDef, Vector3 position, UnitOwner owner, bool summonEffect)
	{
		//Init Path
		string resourcePath = GetResourcePath(unitDef, userProfile.GameMode, owner);
		GameObject unitObj = null;

		try {
			if(preloadedUnit.ContainsKey(unitDef.Key)) {
				unitObj = Instantiate(preloadedUnit[unitDef.Key]) as GameObject;
			}
			else {
				unitObj = Instantiate(Resources.Load(resourcePath, typeof(GameObject))) as GameObject;
			}

			unitObj.name = spawnName;
			unitObj.transform.position = position;

			//Init Unit
			Character character = unitObj.GetComponentInChildren<Character>();
			character.SummonKey = unitDef.Key;
			// Parsed case-insensitively; an unknown unitType throws ArgumentException, handled by
			// the catch below.
			character.UnitType = (UnitType)Enum.Parse( typeof(UnitType), (string)unitDef.AttributeMap["unitType"], true );
			character.SummonName = spawnName;
			character.UnitOwner = owner;
			character.GameMode = userProfile.GameMode;

			IConfiguration config = Manager.ArmyUnitConfig;
			// Keys unknown to the army config are configured through the environment config
			// instead, for example the portals.
			if(!Manager.ArmyUnitConfig.IsUnitKey(unitDef.Key))
			{
				config = Manager.EnvUnitConfig;
			}

			// A definition without requireMP costs nothing.
			int requireMP = 0;
			if (unitDef.AttributeMap.ContainsKey("requireMP")) {
				requireMP = int.Parse(unitDef.GetAttributeValue("requireMP"));
			}

			switch(owner)
			{
				case UnitOwner.Player:
				{
					unitCounter.AddSummonCounter(character);

					// Level comes from the stored pair "<heroKey>_<unitKey>", overridden by the
					// army level table when it has the key, and defaults to 1 when neither gives a
					// value.
					string level = Manager.UserProfileManager.GetKeyPairConfig(userProfile.HeroKey + "_" + unitDef.Key);
					if(userProfile.AllArmyLevel.ContainsKey(unitDef.Key)) {
						level = userProfile.AllArmyLevel[unitDef.Key].LevelNum;
					}

					int levelNum = (level == null)? 1 : int.Parse(level);
					character = config.SetupConfig(unitDef, character, levelNum);

					unitObj.transform.parent = playerObjectParent.transform;

					// The MP cost is taken here unconditionally; callers check affordability
					// beforehand through AbleSummonUnit.
					MPGenerator.PlayerMP -= requireMP;

					break;
				}
				case UnitOwner.Enemy:
				{
					unitObj.transform.parent = enemyObjectParent.transform;
					unitCounter.AddSummonCounter(character);

					if(userProfile.GameMode == GamePlayMode.PVE)
					{
						// Only PVE enemies drop items, advance the progress bar and report to the
						// wave resolver when they die.
						character.unitDeadEvent += dropItemManager.DropItem;
						character.unitDeadEvent += progressBar.UnitDead;
						character.unitDestroyEvent += waveResolver.UnitDead;

						//temp force change portal B config
						if(spawnName == KEY_PORTALB)
						{
							if (userProfile.CurrentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE) {
								character = config.SetupConfig(unitDef, character, userProfile.CurrentDungeon);
							}
							else {
								LevelDefinition currentLevel = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
								character = config.SetupConfig(unitDef, character, 1);
								character.MaxHp = int.Parse(currentLevel.PresetArmy[KEY_PORTALB]);
								character.Hp = character.MaxHp;
							}
						}
						else
						{
							character = config.SetupConfig(unitDef, character);
						}

						envManager.BoundInMap(character.transform.parent.gameObject, 0f, -1);
					}
					else
					{
						PVPProfile pvpProfile = Manager.UserProfileManager.EnemyProfile;

						// PVP enemy levels come from the opponent's profile.
						int level = pvpProfile.SelectedSummonArmyLevel[unitDef.Key];
						character = config.SetupConfig(unitDef, character, level);
						character.InverseDirection = true;

						// Negating the x scale mirrors the unit to face the player's side.
						Vector3 flipScale = character.transform.localScale;
						flipScale.x *= -1;

						character.transform.localScale = flipScale;

						// Portals put every collider on the enemy portal sight layer and the body
						// collider on the enemy portal layer. Other units use the enemy sight and
						// body layers and are bounded in the map.
						if(character.UnitType == UnitType.Base) {

							Collider[] cols = character.GetComponentsInChildren<Collider>();
							foreach(Collider col in cols) {
								col.gameObject.layer = (int)CustomLayer.EnemyPortalSight;
							}

							character.BodyCollider.gameObject.layer = (int)CustomLayer.EnemyPortal;
						}
						else {

							Collider[] cols = character.GetComponentsInChildren<Collider>();
							foreach(Collider col in cols) {
								col.gameObject.layer = (int)CustomLayer.EnemySight;
							}

							if(character.BodyCollider != null) {
								character.BodyCollider.gameObject.layer = (int)CustomLayer.EnemyBody;
							}

							envManager.BoundInMap(character.transform.parent.gameObject);
						}

						// The MP data is read, reduced and assigned back through the property so
						// the profile holds the new value.
						MPData data = Manager.UserProfileManager.EnemyProfile.MpData;
						data.CurrentMP = data.CurrentMP - requireMP;

						Manager.UserProfileManager.EnemyProfile.MpData = data;
					}

					break;
				}
			}

			// Every spawned unit reports its destruction here, which keeps counters and the
			// win/lose state current.
			character.unitDestroyEvent += UnitDead;

			itemEventHandler(GameEventType.UnitSummon, this, Utils.Hash("Character", character, "UnitDef", unitDef));

			if(summonEffect) {
				inGamePanel.AddSummonEffect(character);
			}
		}
		catch(ArgumentException e) {
			 // Enum.Parse on an unknown type and Instantiate of a missing prefab both throw
			 // ArgumentException; other exception types are not caught.
			 Debug.LogWarning("EXCEPTION :"+e.Message+"\n"+unitDef.AttributeMap["unitType"]+" "+owner.ToString() + "\nResource load: " + resourcePath);
		}
		return unitObj;
	}

	public bool AbleSummonUnit(string key)
	{
		return AbleSummonUnit(UnitOwner.Player, key);
	}

	/// <summary>
	/// The player may summon when current MP covers requireMP and the counter allows the key, for
	/// example MP 40 against "30". The enemy side checks MP only.
	/// </summary>
	public bool AbleSummonUnit(UnitOwner unitOwner, string key)
	{
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);

		float currentMP = 0;
		if(unitOwner == UnitOwner.Player)
		{
			currentMP = MPGenerator.PlayerMP;

			return (currentMP >= float.Parse((string)unitDef.AttributeMap["requireMP"])) && unitCounter.IsValidSpwan(unitDef.Key);
		}
		else
		{
			currentMP = Manager.UserProfileManager.EnemyProfile.MpData.CurrentMP;
			return currentMP >= float.Parse((string)unitDef.AttributeMap["requireMP"]);
		}

	}

	/// <summary>
	/// Picks the owner's spawn x, adds a random offset of up to LANES_DIFF to the lane's base y,
	/// and derives z from lane, definition id and summon count. Example: player, lane 1, Id 1203,
	/// PlayerSummonCount 4 gives y between 0.45 and 0.55. It gives z = 1000 + 3*50 + 4 + 2 = 1156.
	/// </summary>
	public Vector3 GetNextSpawnPosition(Definition unitDef, UnitOwner unitOwner)
	{
		float posX, posY, posZ = 0;
		string laneStr = unitDef.GetAttributeValue("lanes").ToUpper();

		posX = ARMY_SPAWN_X_POINT;
		if(unitOwner == UnitOwner.Enemy)
		{
			posX = ENEMY_SPAWN_X_POINT;
		}

		// The lanes attribute is upper-cased before parsing, so it must match a Lanes member name
		// in upper case.
		Lanes lane = (Lanes)Enum.Parse(typeof(Lanes), laneStr);

		posY = LANES_Position[(int)lane] + UnityEngine.Random.Range(0, LANES_DIFF);

		if(unitOwner == UnitOwner.Player)
		{
			posZ = (int)lane * 1000 + (unitDef.Id%100)*50 + unitCounter.PlayerSummonCount + 2;
		}
		else
		{
			posZ = (int)lane * 1000 + (unitDef.Id%100)*50 + unitCounter.EnemySummonCount + 2;
		}

		return new Vector3(posX, posY, posZ);
	}

	/// <summary>
	/// Builds "Summon_&lt;count&gt;_&lt;key&gt;" from the owner's summon count, padded to at least
	/// two digits. While that name is already in the owner's spawn list, the number is raised by
	/// one. Example: count 3, key K gives "Summon_03_K", then "Summon_04_K" if that is taken.
	/// </summary>
	public string GetNextSummonUnitName(UnitOwner owner, string summonKey)
	{
		Dictionary<string, Character> pairs = (owner == UnitOwner.Player)? unitCounter.PlayerSpawnList : unitCounter.EnemySpawnList;

		int summonCount = (owner == UnitOwner.Player)? unitCounter.PlayerSummonCount : unitCounter.EnemySummonCount;

		String spawnName = "Summon_" + summonCount.ToString("00")  + "_" + summonKey;
		int i = 0;

		while (pairs.ContainsKey(spawnName)) {
			i++;
			spawnName = "Summon_" + (summonCount+i).ToString("00")  + "_" + summonKey;
		}

		return spawnName;
	}

	/// <summary>
	/// Resolves the path with style folder "001".
	/// </summary>
	string GetResourcePath(Definition unitDef, GamePlayMode playMode, UnitOwner owner) {
		string style = "001"; //user defualt 001 hero
		return GetResourcePath(unitDef, playMode, owner, style);
	}

	/// <summary>
	/// Builds the prefab path from the definition key, or its non-null resourceName attribute.
	/// Heroes, summon heroes, summon units and environment units go under the style folder, and
	/// FakePVP enemy heroes under its "Fake" subfolder. Portals use the level's portalResourceName,
	/// and any other type uses the army folder directly. Example: a SummonUnit with key K becomes
	/// "Prefabs/Creatures/Allies/Units/001/K".
	/// </summary>
	string GetResourcePath(Definition unitDef, GamePlayMode playMode, UnitOwner owner, string style) {

		string resourcePath = null;
		string internalKey = unitDef.Key;

		if(unitDef.AttributeMap["resourceName"] != null) {
			internalKey = unitDef.GetAttributeValue("resourceName");
			Debug.Log("GetResourcePath summonKey = "+internalKey);
		}
		resourcePath = RESOURCE_ARMY_DIR + internalKey;

		string unitTypeStr = (string)unitDef.AttributeMap["unitType"];
		UnitType unitType = (UnitType)Enum.Parse( typeof(UnitType), unitTypeStr, true );

		Definition level;

		if(unitType == UnitType.Hero) {

			switch (playMode) {
				case GamePlayMode.FakePVP:
				{

					if(owner == UnitOwner.Enemy) {
						resourcePath = RESOURCE_ARMY_DIR + style + "/Fake/" + internalKey;
					}
					else {
						resourcePath = RESOURCE_ARMY_DIR + style + "/" + internalKey;
					}

					break;
				}
				default:
				resourcePath = RESOURCE_ARMY_DIR + style + "/" + internalKey;
				break;
			}
		}
		else if(unitType == UnitType.SummonHero)
		{
			resourcePath = RESOURCE_ARMY_DIR + style + "/"+ internalKey;
		}
		else if(unitType == UnitType.Base)
		{
			level = Manager.LevelConfig.GetLevelSetting(userProfile.CurrentDungeon, userProfile.CurrentStage);
			resourcePath = RESOURCE_ARMY_DIR + level.GetAttributeValue("portalResourceName");
		}
		else if(unitType == UnitType.SummonUnit || unitType == UnitType.EnvUnit)
		{
			resourcePath = RESOURCE_ARMY_DIR + style + "/" + internalKey;
		}
		else	//Error handling
		{
			resourcePath = RESOURCE_ARMY_DIR + internalKey;
		}

		//special path for enemy
		if (owner == UnitOwner.Enemy && playMode == GamePlayMode.PVE) {
			resourcePath = RESOURCE_ENEMY_DIR + internalKey;
		}


		return resourcePath;
	}

	/// <summary>
	/// Loads prefabs for the player's selected army, skipping "Lock" slots, and in PVE for every
	/// distinct unit in the current level's waves. Each key can be added once, so a key appearing
	/// twice in the army list, or in both lists, makes Add throw. Any exception is logged and
	/// rethrown, which stops Start before spawning.
	/// </summary>
	private bool UnitPreload()
	{
		try
		{
			List<Definition> preloadedUnitList = new List<Definition>();
			preloadedUnit = new Dictionary<string, UnityEngine.Object>();

			foreach(string summonKey in availableSummonList)
			{
				if(summonKey.Equals("Lock")) {
					continue;
				}

				Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKey);
				preloadedUnitList.Add(def);
			}

			foreach(Definition def in preloadedUnitList) 
			{
				Debug.Log(def.Key);	
				//Init Path
				string resourcePath = GetResourcePath(def, userProfile.GameMode, UnitOwner.Player);

				// Resources.Load returns null for a missing path; the null is stored and surfaces
				// when UnitSpawn instantiates it.
				preloadedUnit.Add(def.Key, Resources.Load(resourcePath, typeof(GameObject)));
			}

			if(userProfile.GameMode == GamePlayMode.PVE)
			{
				preloadedUnitList = new List<Definition>();
				LevelDefinition currentLevel = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
				for(int i = 0; i < currentLevel.WaveList.Count; i++)
				{
					WaveDefinition wave = (WaveDefinition)currentLevel.WaveList[i];
					for(int j = 0; j < wave.ArmyList.Count; j++)
					{
						if(!preloadedUnitList.Contains((Definition)wave.ArmyList[j]))
						{
							preloadedUnitList.Add((Definition)wave.ArmyList[j]);
						}
					}
				}

				foreach(Definition def in preloadedUnitList) 
				{
					//Init Path
					string resourcePath = GetResourcePath(def, userProfile.GameMode, UnitOwner.Enemy);

					preloadedUnit.Add(def.Key, Resources.Load(resourcePath, typeof(GameObject)));
				}
			}

			Debug.Log("Complete UnitPreload");
		}
		catch(Exception e)
		{
			Debug.LogError("** Unit preload "+e.Message);
			throw e;
		}

		return true;
	}

	/// <summary>
	/// Runs on every unit's destroy event. It decrements the counter and lets the PVP host sync the
	/// death. It sets Lose or Win while the state is still Normal, and then always raises
	/// winLoseHandler.
	/// </summary>
	public void UnitDead(object sender)
	{
		Debug.Log("One of unit dead : "+((Character)sender).SummonName);

		Character character = (Character)sender;

		unitCounter.ReduceSummonCounter(character);

		if(userProfile.GameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost() && dataSyncManager != null) {

			dataSyncManager.SyncSingleUnit(character.UnitOwner, character);
		}

		if(playerWinLose == PlayerWinLose.Normal)
		{
			if(character.UnitOwner == UnitOwner.Player)
			{
				// Losing the player's hero or home portal loses the match.
				if( character.SummonName.Equals(summonedHero.SummonName) || 
					character.SummonName.Equals(KEY_PORTALA) ) 
				{
					playerWinLose = PlayerWinLose.Lose;
				}

			}
			else
			{
				// In PVP the enemy portal is spawned under the KEY_PORTALA name, so its death
				// wins; the enemy hero's death wins in PVP and FakePVP.
				if(character.SummonName.Equals(KEY_PORTALA)) {
					playerWinLose = PlayerWinLose.Win;
				}
				else if(userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP)
				{
					if(character.SummonName.Equals(summonedEnemyHero.SummonName))
						playerWinLose = PlayerWinLose.Win;
				}

			}
		}

		// These checks run whatever state was set above, so they also replace a Lose set in this
		// call. Win happens when only one enemy entry remains after all waves, the enemy portal
		// dies, or the kill target is reached; for example, with killTargetCount 20, win comes at
		// the 20th kill.
		if( (unitCounter.EnemySpawnList.Count == 1 && waveResolver.IsFinishWave) || 
				(character.SummonName.Equals(KEY_PORTALB)) || 
				(killTargetCount != -1 && killTargetCount <= unitCounter.PlayerKillList.Count) )
		{
			playerWinLose = PlayerWinLose.Win;
			KillAllEnemy();
		}

		winLoseHandler(this);

		
	}

	public void ProcessTimeUp()
	{
		// Draw is only recorded here; the result is read through CheckWinLose.
		playerWinLose = PlayerWinLose.Draw;
	}

	public PlayerWinLose CheckWinLose()
	{
		return playerWinLose;
	}

	public void StopWaveResolver()
	{
		if(waveResolver != null)
		{
			waveResolver.enabled = false;
		}
	}

	/// <summary>
	/// A Draw sends the hero DEFEAT, the same as a loss.
	/// </summary>
	public void GameFinish()
	{
		PlayMakerFSM.BroadcastEvent("GAME_OVER");

		StopWaveResolver();

		if(summonedHero != null)
		{
			if(playerWinLose == PlayerWinLose.Win)
			{
				summonedHero.Fsm.SendEvent("VICTORY");
			}
			else
			{
				summonedHero.Fsm.SendEvent("DEFEAT");
			}
		}
	}

	public void KillAllEnemy()
	{
		// Keys are copied first so the loop is not disturbed if the damage leads to entries
		// leaving the spawn list.
		List<string> dictKey = new List<string>(unitCounter.EnemySpawnList.Keys);

		foreach(string key in dictKey)
		{
			if(unitCounter.EnemySpawnList[key].UnitType != UnitType.Base)
			{
				// Unsubscribed before the kill so forced deaths drop no items; portals are left
				// alive.
				unitCounter.EnemySpawnList[key].unitDeadEvent -= dropItemManager.DropItem;
				unitCounter.EnemySpawnList[key].DealDamage(10000);
			}
		}
	}

	/// <summary>
	/// Sends end-of-match FSM events to one side's units. For the player side it also stores the
	/// result. Ordinary units get VICTORY on Win or Draw and DEFEAT otherwise. On the player side,
	/// the hero and portals get GO_TO_HELL only on Lose. On the enemy side, portals get it on any
	/// result other than Win or Draw.
	/// </summary>
	public void BroadcastWinLoseEvent(UnitOwner unitOwner, PlayerWinLose winLose) {

		Dictionary<string, Character> spawnList = new Dictionary<string, Character>();

		if(unitOwner == UnitOwner.Player)
		{
			playerWinLose = winLose;

			spawnList = unitCounter.PlayerSpawnList;

			//fallback for hero cannot control unti die (Pvp animation bug)
			foreach(KeyValuePair<string, Character> pair in spawnList)
			{
				if(pair.Value != summonedHero && pair.Value.UnitType != UnitType.Base){
					if(playerWinLose == PlayerWinLose.Win || playerWinLose == PlayerWinLose.Draw){
						pair.Value.Fsm.SendEvent("VICTORY");
					}
					else
						pair.Value.Fsm.SendEvent("DEFEAT");
				}
				else if(winLose == PlayerWinLose.Lose && pair.Value != null){
						pair.Value.Fsm.SendEvent("GO_TO_HELL");
				}
			}
		}
		else
		{
			spawnList = unitCounter.EnemySpawnList;

			//fallback for hero cannot control unti die (Pvp animation bug)
			foreach(KeyValuePair<string, Character> pair in spawnList)
			{
				if(pair.Value.UnitType != UnitType.Base){
					if(winLose == PlayerWinLose.Win || winLose == PlayerWinLose.Draw){
						pair.Value.Fsm.SendEvent("VICTORY");
					}
					else
						pair.Value.Fsm.SendEvent("DEFEAT");
				}
				else if(winLose != PlayerWinLose.Win && winLose != PlayerWinLose.Draw){
						pair.Value.Fsm.SendEvent("GO_TO_HELL");
				}
			}
		}
	}

	// Logic to control unit after spend MP in UserProfileManager
	public void HandleRequestSummonUnit(byte eventCode, Hashtable evData) 
	{
		// Ignores events that are not summon requests. Every request that passes this check gets
		// exactly one response, which is evData itself with AllowSummon and possibly
		// SummonPosition overwritten.
		if(!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SummonUnit, evData))
			return;

		Hashtable responseParameter = evData;
		if(!evData.Contains((int)ParamKeySummonEvent.AllowSummon) || !evData.Contains((int)ParamKeySummonEvent.SummonPosition) || !evData.Contains((int)ParamKeySummonEvent.SummonIndex) || !evData.Contains((int)ParamKeySummonEvent.CoolDownTimerIndex))
		{
			Debug.Log("request missing parameter");
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.AllowSummon));
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.SummonPosition));
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.SummonIndex));
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.CoolDownTimerIndex));
			responseParameter[ParamKeySummonEvent.AllowSummon] = false;
			Manager.ResponseManager.SendResponseSummon(responseParameter);
			Debug.Log("fail");
			return;
		}


		int summonIndex = (int)evData[(int)ParamKeySummonEvent.SummonIndex];
		int cooldownIndex = (int)evData[(int)ParamKeySummonEvent.CoolDownTimerIndex];

		PVPProfile pvpProfile = Manager.UserProfileManager.EnemyProfile;

		if(!IsIndexInRange(pvpProfile.SelectedSummonArmy, summonIndex) || !IsIndexInRange(pvpProfile.CoolDownTimer, cooldownIndex))
		{
			Debug.Log("request parameter out of range");
			responseParameter[ParamKeySummonEvent.AllowSummon] = false;
			Manager.ResponseManager.SendResponseSummon(responseParameter);
			return;
		}

		string unitKey = pvpProfile.SelectedSummonArmy[summonIndex];

		// The summon is allowed only when the opponent has the MP and the chosen cooldown has run
		// out. The cooldown is then restarted from the unit's coolDownTime and the profile written
		// back.
		if(AbleSummonUnit(UnitOwner.Enemy, unitKey) && 
			!(pvpProfile.CoolDownTimer[cooldownIndex] > 0))
		{
			Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey);

			String spawnName = GetNextSummonUnitName(UnitOwner.Enemy, unitDef.Key);
			Vector3 summonPosition = GetNextSpawnPosition(unitDef, UnitOwner.Enemy);

			UnitSpawn(spawnName, unitDef, summonPosition, UnitOwner.Enemy, true);
			pvpProfile.CoolDownTimer[cooldownIndex] = float.Parse(unitDef.GetAttributeValue("coolDownTime"));
			Manager.UserProfileManager.EnemyProfile = pvpProfile;

			responseParameter[ParamKeySummonEvent.AllowSummon] = true;
			responseParameter[ParamKeySummonEvent.SummonPosition] = summonPosition;
		}
		else
		{
			responseParameter[ParamKeySummonEvent.AllowSummon] = false;
		}

		Manager.ResponseManager.SendResponseSummon(responseParameter);


	}

	/// <summary>
	/// Anything that is not an ICollection counts as out of range; for example, with Count 3, index
	/// 3 or -1 gives false.
	/// </summary>
	private static bool IsIndexInRange(object collection, int index)
	{
		ICollection items = collection as ICollection;
		return items != null && index >= 0 && index < items.Count;
	}
}
