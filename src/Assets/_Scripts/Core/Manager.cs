/*
 * Acts as a static service locator for the game's manager and configuration components, which live
 * on one persistent "Manager" object loaded from the scene or instantiated from a Resources
 * prefab. Each static property caches its component in a static field on first use. It either adds
 * the component to that object or looks it up on the object or its children, and calls LoadManager
 * first so that instance is set. Awake fills the instance and several configuration caches, starts
 * the Facebook wrapper, and on the init scene seeds first-run profiles and moves to the title
 * scene. The object is kept across scene loads so the cached references stay usable.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon.LoadBalancing;

public class Manager : MonoBehaviour
{		
    public const string PACKAGE_ID = "com.pelmevel.ellelin.thor";
    public const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";

    /// <summary>
    /// Set by Awake or by LoadManager; every lazy getter except PhotonNetworkManager reads its
    /// gameObject, so it must be non-null before those lookups run.
    /// </summary>
    private static Manager 				instance;
	private static AudioManager			audioManager;
	private static SceneManager			sceneManager;
	private static PanelManager			panelManager;
    private static PopupManager			popupManager;
    private static M2Wrapper			m2Wrapper;
	private static UserProfileManager	userProfileMgr;
	private static DailyRewardManager	dailyRewardManager;
	private static AchievementManager	achManager;
    private static AchievementConfiguration	achConfig;
    private static VersionControl				versionControl;
    private static GameConfiguration 	gameConfig;
    private static LevelConfiguration	levelConfig;
    private static EnvUnitConfiguration  envUnitConfig;
    private static ArmyUnitConfiguration armyUnitConfig;
    private static SpecialAttackConfiguration spConfig;
    private static ItemConfiguration itemConfig;
    private static DungeonConfiguration dungeonConfig;
    private static PackageConfiguration packageConfig;
    private static GiftConfiguration giftConfig;
    private static TutorialConfiguration tutorialConfig;
    private static UpgradeManager		upgradeManager;
	private static PhotonNetworkManager photonNetworkManager;
	private static NetworkEventManager networkEventManager;
    private static RequestManager       requestManager;
    private static ResponseManager      responseManager;
    private static FacebookWrapper 		facebookWrapper;

    private static string version_google  = "v1.0.0 (G)";
    private static string version_amazon  = "v1.0.0 (A)";
    private static string version_itunes  = "v1.0.0 (I)";

    public enum Store { ITunes, Google, Amazon, Others };
    /// <summary>
    /// Held as a string rather than a Store value, so Version compares it against the enum names;
    /// any text other than "ITunes" or "Google" selects the Amazon string.
    /// </summary>
    public static string CurrentStore = Store.Others.ToString();

    /// <summary>
    /// For example, CurrentStore "Google" returns "v1.0.0 (G)", while both "Amazon" and the default
    /// "Others" fall to the last branch and return "v1.0.0 (A)".
    /// </summary>
    public static string Version 
    {
        get 
        {
            if (CurrentStore == Store.ITunes.ToString())
            {
                return version_itunes;
            }
            else if (CurrentStore == Store.Google.ToString())
            {
                return version_google;
            }
            else
            {
                return version_amazon;
            }
        }
    }

    public static AudioManager Audio
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so a lost reference
            // is rebuilt here on the next access.
            if(audioManager == null)
            {
                LoadManager();
                // Audio, SceneManager and UpgradeManager are created with AddComponent on first
                // access rather than looked up, so they do not need to exist in the prefab.
                audioManager = instance.gameObject.AddComponent<AudioManager>();
            }
			return audioManager;
		}
	}
	
	public static SceneManager SceneManager
	{
		get
		{
			if(sceneManager == null)
			{
				LoadManager();
				sceneManager = instance.gameObject.AddComponent<SceneManager>();
			}
			return sceneManager;
		}
	}
	
	public static PanelManager PanelManager
	{
		get
        {
            if (panelManager == null)
            {
                LoadManager();
                // Looked up only on the root object, not its children; if the component is missing
                // the field stays null and every later access repeats LoadManager and the lookup.
                panelManager = instance.gameObject.GetComponent<PanelManager>();
            }
            return panelManager;
		}
	}
	
	public static PopupManager PopupManager
	{
		get
        {
            if (popupManager == null)
            {
                LoadManager();
                popupManager = instance.gameObject.GetComponent<PopupManager>();
            }
            return popupManager;
		}
	}

    public static M2Wrapper M2Wrapper
    {
        get
        {
            if (m2Wrapper == null)
            {
                LoadManager();
                m2Wrapper = instance.gameObject.GetComponent<M2Wrapper>();
            }
            return m2Wrapper;
        }
    }

	public static UserProfileManager UserProfileManager
	{
		get
        {
            if (userProfileMgr == null)
            {
                LoadManager();
                // GetComponentInChildren also searches the root object itself, so this component
                // may sit on the Manager object or on any child below it.
                userProfileMgr = instance.gameObject.GetComponentInChildren<UserProfileManager>();
            }
            return userProfileMgr;
		}
	}
	
	public static DailyRewardManager DailyRewardManager
	{
		get
        {
            if (dailyRewardManager == null)
            {
                LoadManager();
                dailyRewardManager = instance.gameObject.GetComponentInChildren<DailyRewardManager>();
            }
			return dailyRewardManager;
		}
	}

	public static AchievementManager AchManager
	{
		get
        {
            if (achManager == null)
            {
                LoadManager();
                achManager = instance.gameObject.GetComponentInChildren<AchievementManager>();
            }
			return achManager;
		}
	}

    public static AchievementConfiguration AchConfig
    {
        get
        {
            if (achConfig == null)
            {
                LoadManager();
                achConfig = instance.gameObject.GetComponentInChildren<AchievementConfiguration>();
            }
            return achConfig;
        }
    }

    public static VersionControl VersionControl
    {
        get
        {
            if (versionControl == null)
            {
                LoadManager();
                versionControl = instance.gameObject.GetComponentInChildren<VersionControl>();
            }
            return versionControl;
        }
    }
	
	public static GameConfiguration GameConfig
	{
		get
        {
            if (gameConfig == null)
            {
                LoadManager();
                gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
            }
            return gameConfig;
		}
	}

	public static LevelConfiguration LevelConfig
	{
		get
        {
            if (levelConfig == null)
            {
                LoadManager();
                levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();
            }
            return levelConfig;
		}
	}

    public static EnvUnitConfiguration EnvUnitConfig
    {
        get
        {
            if (envUnitConfig == null)
            {
                LoadManager();
                envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
            }
            return envUnitConfig;
        }
    }

    public static ArmyUnitConfiguration ArmyUnitConfig
    {
        get
        {
            if (armyUnitConfig == null)
            {
                LoadManager();
                armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();
            }
            return armyUnitConfig;
        }
    }

    public static SpecialAttackConfiguration SpConfig
    {
        get
        {
            if (spConfig == null)
            {
                LoadManager();
                spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();
            }
            return spConfig;
        }
    }

    public static ItemConfiguration ItemConfig
    {
        get
        {
            if (itemConfig == null)
            {
                LoadManager();
                itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();
            }
            return itemConfig;
        }
	}

    public static DungeonConfiguration DungeonConfig
    {
        get
        {
            if (dungeonConfig == null)
            {
                LoadManager();
                dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();
            }
            return dungeonConfig;
        }
    }

    public static PackageConfiguration PackageConfig
    {
        get
        {
            if (packageConfig == null)
            {
                LoadManager();
                packageConfig = instance.gameObject.GetComponentInChildren<PackageConfiguration>();
            }
            return packageConfig;
        }
    }

    public static GiftConfiguration GiftConfig
    {
        get
        {
            if (giftConfig == null)
            {
                LoadManager();
                giftConfig = instance.gameObject.GetComponentInChildren<GiftConfiguration>();
            }
            return giftConfig;
        }
    }

    public static TutorialConfiguration TutorialConfig
    {
        get
        {
            if (tutorialConfig == null)
            {
                LoadManager();
                tutorialConfig = instance.gameObject.GetComponentInChildren<TutorialConfiguration>();
            }
            return tutorialConfig;
        }
    }

	public static UpgradeManager UpgradeManager
	{
		get
        {
            if (upgradeManager == null)
            {
                LoadManager();
                upgradeManager = instance.gameObject.AddComponent<UpgradeManager>();
            }
			return upgradeManager;

        }
	}

	public static PhotonNetworkManager PhotonNetworkManager
	{
		get
        {
			// The only getter that does not touch the Manager object: it constructs a plain
			// instance with new, so it works before any Manager exists and does not call
			// LoadManager.
			if ( photonNetworkManager == null )
				photonNetworkManager = new PhotonNetworkManager();
            return photonNetworkManager;
		}
    }

    public static NetworkEventManager NetworkEventManager
    {
        get
        {
            if (networkEventManager == null)
            {
                LoadManager();
                networkEventManager = instance.gameObject.GetComponentInChildren<NetworkEventManager>();
            }
            return networkEventManager;
        }
    }

    public static RequestManager RequestManager
    {
        get
        {
            if (requestManager == null)
            {
                LoadManager();
                requestManager = instance.gameObject.GetComponentInChildren<RequestManager>();
            }
            return requestManager;
        }
    }

    public static ResponseManager ResponseManager
    {
        get
        {
            if (responseManager == null)
            {
                LoadManager();
                responseManager = instance.gameObject.GetComponentInChildren<ResponseManager>();
            }
            return responseManager;
        }
    }

    public static FacebookWrapper FacebookWrapper
    {
        get
        {
            if (facebookWrapper == null)
            {
                LoadManager();
                facebookWrapper = instance.gameObject.GetComponentInChildren<FacebookWrapper>();
            }
            return facebookWrapper;
        }
    }


    /// <summary>
    /// Makes sure instance is set. It first reuses a scene object named exactly "Manager" and
    /// otherwise instantiates the prefab at Resources path "Prefabs/Core/Manager". It does nothing
    /// once instance is already set.
    /// </summary>
    public static void LoadManager()
    {	
		if (instance == null)	
		{
			// The search is by object name, so renaming the scene object or prefab instance makes
			// this miss and spawn a second copy.
			GameObject obj = GameObject.Find("Manager");
			if(obj == null)
			{
                // Instantiating runs the new object's Awake, which sets instance itself and does
                // the full startup before the assignment below repeats it.
                obj = (GameObject)Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
                instance = (Manager)obj.GetComponent("Manager");
            }
            else
			{
                instance = (Manager)obj.GetComponent("Manager");
            }
		}    	
    }

    void Awake()
    {
        // Must come first: the getters used later in this method skip LoadManager only because
        // instance is already non-null, which avoids a name search during startup.
        instance = this;
        // Fills seven configuration caches up front; AchConfig, PackageConfig, GiftConfig and
        // TutorialConfig are still loaded lazily on first access.
        gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
        levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();
        envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
        armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();
        spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();
        itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();
        dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();
        // Goes through the lazy getter, so if no FacebookWrapper is found among the children,
        // fbWrapper is null and the Init call throws.
        FacebookWrapper fbWrapper = FacebookWrapper;
        fbWrapper.Init(FB_APP_ID);

        // Only the init scene does first-run setup and redirects; in any other scene Awake just
        // caches, initializes and persists.
        if (Application.loadedLevelName.Equals("InitScene"))
        {
            Application.runInBackground = true;

			// for the first time running the game
			if(!PlayerPrefs.HasKey("SelectedHero"))
			{
				UserProfileManager.RestoreDefaultProfile("Hero1");
				UserProfileManager.RestoreDefaultProfile("Hero2");
				UserProfileManager.RestoreDefaultProfile("Hero3");

                UserProfileManager.RestoreGameConfig();
			}

			// Called after the first-run defaults are written, so the title scene starts from
			// stored profiles.
			SceneManager.LoadScene(Scene.Title);
		}
		
		MonoBehaviour.print(System.DateTime.Now.ToString("MM/dd/yyyy"));

        // Without this the object would be destroyed on the next scene load, and the static fields
        // would then read as destroyed (null) and trigger LoadManager to build a fresh copy.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Draws the current language name as a label, then one button per language stacked downward.
    /// Pressing a button switches Localization to that language.
    /// </summary>
    public void OnGUI2()
    {
		GUI.Label(new Rect(10, 10, 90, 20), Localization.instance.currentLanguage);
		for(int i=0; i < Localization.instance.languages.Length; i++)
		{
			// Each button sits 20 pixels below the previous one, starting under the label; for
			// example, the language at index 2 is drawn at y = 30 + 2 * 20 = 70.
			if ( GUI.Button(new Rect(10, 30 + i * 20, 90, 20), Localization.instance.languages[i].name) )
			{
				Localization.instance.currentLanguage = Localization.instance.languages[i].name;
			}
		}
    }
}
