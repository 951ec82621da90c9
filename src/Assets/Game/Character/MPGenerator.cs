/*
 * Runs the MP economy for one battle: it accumulates the player's MP over time, upgrades the MP
 * generator level and positions a level-up marker on the MP bar. Awake reads the starting values
 * for the current game mode, taking them from the level and profile in PVE or from the first
 * generator level in PVP and fake PVP, and copies them into the enemy's MPData. While TriggerTimer
 * is true, Update adds MP every frame. In fake PVP, or in PVP on the host, Update also writes the
 * player's MP to the PVP profile and advances the enemy's MP. In PVP, upgrade requests arrive
 * through the Photon custom event handler.
 */
using System;
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class MPGenerator : MonoBehaviour
{
    [SerializeField]
    private UIFilledSprite mpBar;
    [SerializeField]
    protected UISprite debuffIcon;
    [SerializeField]
    protected TweenAlpha debuffTweenAlpha;
    [SerializeField]
    private Transform mpLevelIndicator;

    /// <summary>
    /// Local Y of the level indicator at start; the indicator is always placed relative to this
    /// value.
    /// </summary>
    private float mpLevelIndicatorStartY;

    public event GenMPRateChangeHandler genMPRateChangeEvent;

    private LevelConfiguration levelConfig;
    private GameConfiguration gameConfig;
    private UnitManager unitManager;

    private int currentLevel;
    private GamePlayMode currentGameMode;
    private double genMPRate;
    private double requireMP;
	private double capacity;
    /// <summary>
    /// Static, so one value is shared by every MPGenerator and can be read through PlayerMP without
    /// an instance.
    /// </summary>
    private static float playerMP;

    /// <summary>
    /// Zero-based generator level for the player. LevelNum in the data is one-based, so LevelNum 1
    /// becomes 0.
    /// </summary>
    private int currentMPLevel;
    private Definition mpDef;
    private bool triggerTimer;
    /// <summary>
    /// The enemy's MP state. It starts as a copy of the player's values; in PVP and fake PVP it is
    /// also written to the enemy profile, and Update advances it on the side that runs the enemy.
    /// </summary>
    private MPData enemyData;

    //#**On Pvp Mode	
    private Character hero;
    //#**On Pvp Mode

    public static float PlayerMP { get { return playerMP; } set { playerMP = value; } }

    public double GenMPRate { get { return genMPRate; } set { genMPRate = value; } }

    public MPData EnemyData
    {
        get
        {
            return enemyData;
        }
        set
        {
            enemyData = value;

        }
    }
    public int CurrentMPLevel
    {
        get
        {
            return currentMPLevel;
        }
        set
        {
            currentMPLevel = value;
        }
    }

    public double RequireMP { get { return requireMP; } set { requireMP = value; } }

    public double Capacity { get { return capacity; } set { capacity = value; } }

    public bool TriggerTimer {get{ return triggerTimer;} set{triggerTimer = value;}}

    public GameObject levelup;

    public void Awake()
    {
        Debug.Log("MPGenerator - Awake");
        UserProfile selectedProfile = Manager.UserProfileManager.GetSelectedProfile();
        currentGameMode = selectedProfile.GameMode;

        levelConfig = Manager.LevelConfig;
        gameConfig = Manager.GameConfig;
        unitManager = GetComponent<UnitManager>();
        triggerTimer = false;

        enemyData = new MPData();
        switch (currentGameMode)
        {
            case GamePlayMode.PVE:
                LevelDefinition levelDefinition = levelConfig.GetLevel(selectedProfile.CurrentDungeon, selectedProfile.CurrentStage);
                mpDef = gameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");

                // Starting MP comes from the level's defaultMP setting, while rate, cost and
                // capacity come from the generator level stored in the profile rather than from
                // the first entry of mpDef.
                playerMP = float.Parse(levelDefinition.LevelSetting["defaultMP"]);
				ObjectLevelDefinition definition = selectedProfile.AllSupportLevel["mpGeneratorLevel"];
				currentMPLevel = int.Parse(definition.LevelNum) - 1;
                genMPRate = double.Parse(definition.GetAttributeValue("genRateInSecond"));
                requireMP = double.Parse(definition.GetAttributeValue("requireMP"));
                capacity = double.Parse(definition.GetAttributeValue("capacity"));

                enemyData.CurrentMP = playerMP;
                enemyData.GenMPRate = genMPRate;
                enemyData.RequireMP = requireMP;
                enemyData.Capacity = capacity;
                break;

            case GamePlayMode.PVP:
                // Subscribed only in PVP, so that upgrade requests from the other side reach
                // HandleRequestUpgradeMP.
                Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestUpgradeMP;
                mpDef = gameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
                ObjectLevelDefinition pvpDefinition = (ObjectLevelDefinition)mpDef.LevelArray[0];

                // PVP starts both sides at 20 MP on the first generator level.
                playerMP = 20;

                // currentLevel holds the first level's zero-based index for the enemy. The
                // player's currentMPLevel is not assigned in this branch.
                currentLevel = int.Parse(pvpDefinition.LevelNum) - 1;
                genMPRate = double.Parse(pvpDefinition.GetAttributeValue("genRateInSecond"));
                requireMP = double.Parse(pvpDefinition.GetAttributeValue("requireMP"));
                capacity = double.Parse(pvpDefinition.GetAttributeValue("capacity"));

                // The profile's MPData is read, changed and assigned back, so the profile ends up
                // holding the updated values.
                MPData myData = Manager.UserProfileManager.PvpProfile.MpData;
                myData.GenMPRate = genMPRate;
                myData.RequireMP = requireMP;
                myData.Capacity = capacity;
                myData.CurrentMP = playerMP;
                myData.CurrentMPLevel = currentMPLevel;
                Manager.UserProfileManager.PvpProfile.MpData = myData;

                enemyData.CurrentMP = playerMP;
                enemyData.CurrentMPLevel = currentLevel;
                enemyData.GenMPRate = genMPRate;
                enemyData.RequireMP = requireMP;
                enemyData.Capacity = capacity;

                Manager.UserProfileManager.EnemyProfile.MpData = enemyData;

                break;

            case GamePlayMode.FakePVP:
                mpDef = gameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
                ObjectLevelDefinition fakePvpDefinition = (ObjectLevelDefinition)mpDef.LevelArray[0];

                playerMP = 20;

                currentLevel = int.Parse(fakePvpDefinition.LevelNum) - 1;
                genMPRate = double.Parse(fakePvpDefinition.GetAttributeValue("genRateInSecond"));
                requireMP = double.Parse(fakePvpDefinition.GetAttributeValue("requireMP"));
                capacity = double.Parse(fakePvpDefinition.GetAttributeValue("capacity"));

                MPData fakePvpData = Manager.UserProfileManager.PvpProfile.MpData;
                fakePvpData.GenMPRate = genMPRate;
                fakePvpData.RequireMP = requireMP;
                fakePvpData.Capacity = capacity;
                fakePvpData.CurrentMP = playerMP;
                fakePvpData.CurrentMPLevel = currentMPLevel;
                Manager.UserProfileManager.PvpProfile.MpData = fakePvpData;

                enemyData.CurrentMP = playerMP;
                enemyData.CurrentMPLevel = currentLevel;
                enemyData.GenMPRate = genMPRate;
                enemyData.RequireMP = requireMP;
                enemyData.Capacity = capacity;

                Manager.UserProfileManager.EnemyProfile.MpData = enemyData;

                break;
        }
		// The start position is recorded before the first placement, because every placement is an
		// offset from it.
		mpLevelIndicatorStartY = mpLevelIndicator.localPosition.y ;
		UpdateLevelUpIndicator();

    }

    public void Update()
    {
        if (triggerTimer)
        {
			//validate genMPRat
			float fGenMPRate = (genMPRate <= 0) ? 0 : (float)Math.Round(genMPRate, 2);
            // The rate is rounded to two decimals and negative rates count as zero. With 1.236 per
            // second and a 0.5 s frame, MP rises by 1.24 × 0.5 = 0.62.
            playerMP += Time.deltaTime * fGenMPRate;

            
        }

        // The capacity clamp runs every frame, even with the timer off, so MP above capacity
        // (after a lower capacity or a sync) is trimmed on the next frame.
        playerMP = (float)Math.Min(playerMP, capacity);

        // && binds tighter than ||, so this reads as (PVP and host) or fake PVP. A PVP client
        // skips both the profile write and the enemy simulation.
        if (currentGameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost() ||
            currentGameMode == GamePlayMode.FakePVP)
        {
            MPData mpData = Manager.UserProfileManager.PvpProfile.MpData;
            mpData.CurrentMP = playerMP;
            Manager.UserProfileManager.PvpProfile.MpData = mpData;

            if (triggerTimer)
            {

                // Enemy data is re-read from the profile every frame, so changes stored there,
                // such as an upgrade, are picked up before the same rate rule and capacity clamp
                // are applied.
                enemyData = Manager.UserProfileManager.EnemyProfile.MpData;
                //validate genMPRat
				float fGenMPRate = (enemyData.GenMPRate <= 0) ? 0f : (float)Math.Round(enemyData.GenMPRate, 2);
                enemyData.CurrentMP += Time.deltaTime * fGenMPRate;
                //Its over Capacity?
                enemyData.CurrentMP = (float)Math.Min(enemyData.CurrentMP, enemyData.Capacity);
                //Save to PVP
                Manager.UserProfileManager.EnemyProfile.MpData = enemyData;

            }
        }

    }
    public bool IsMaxMPLevel()
    {
        // With five generator levels, indices 0 to 3 can still upgrade and index 4 is the maximum.
        if (currentMPLevel + 1 < mpDef.LevelArray.Count)
        {
            return false;
        }
        return true;
    }

    private void UpdateLevelUpIndicator()
    {
        if (!IsMaxMPLevel())
        {
            // The marker sits at the fraction requireMP / capacity up the bar: a 200-unit bar with
            // requireMP 30 and capacity 100 puts it 60 units above the start. At the maximum level
            // the marker is hidden instead.
            mpLevelIndicator.localPosition = new Vector3(mpLevelIndicator.localPosition.x, (float)(mpLevelIndicatorStartY + (mpBar.sprite.outer.height * requireMP) / capacity), mpLevelIndicator.localPosition.z);
        } else {
            mpLevelIndicator.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Advances the player by one level and charges the current level's requireMP before loading
    /// the new level's values; the order matters because requireMP is overwritten right afterwards.
    /// MP is floored at 0, so 50 MP with a cost of 30 leaves 20, and 20 MP with a cost of 30 leaves
    /// 0. At the maximum level it returns false and changes nothing.
    /// </summary>
    public bool UpgradeMPGenerator()
    {
        if (currentMPLevel + 1 < mpDef.LevelArray.Count)
        {
            currentMPLevel += 1;
            playerMP = Mathf.Max(0, (float)(playerMP - requireMP));

            ObjectLevelDefinition definition = ((ObjectLevelDefinition)mpDef.LevelArray[currentMPLevel]);
            genMPRate = double.Parse(definition.GetAttributeValue("genRateInSecond"));
            requireMP = double.Parse(definition.GetAttributeValue("requireMP"));
            capacity = double.Parse(definition.GetAttributeValue("capacity"));

            // Only the PVP modes mirror the new values into the PVP profile.
            switch (currentGameMode)
            {
                case GamePlayMode.PVP:
                case GamePlayMode.FakePVP:
                    MPData pvpData = Manager.UserProfileManager.PvpProfile.MpData;
                    pvpData.GenMPRate = genMPRate;
                    pvpData.RequireMP = requireMP;
                    pvpData.Capacity = capacity;
                    pvpData.CurrentMP = playerMP;
                    pvpData.CurrentMPLevel = currentMPLevel;
                    Manager.UserProfileManager.PvpProfile.MpData = pvpData;

                    break;
            }
            // Listeners receive the new rate and which side changed. Then the effect plays and the
            // marker moves to the new cost.
            if (genMPRateChangeEvent != null)
            {
                genMPRateChangeEvent(UnitOwner.Player, (float)genMPRate);
            }
            PlayUpLevelEffect(UnitOwner.Player);
			UpdateLevelUpIndicator();
            return true;
        }

        return false;
    }

    public bool UpgradeEnemyMp()
    {
        // The enemy upgrade also requires enough MP; otherwise it returns false and changes
        // nothing. The marker is left alone because it tracks the player's bar.
        if ((enemyData.CurrentMPLevel + 1 < mpDef.LevelArray.Count) && (enemyData.CurrentMP >= enemyData.RequireMP))
        {
            enemyData.CurrentMPLevel += 1;
            enemyData.CurrentMP = Mathf.Max(0, (float)(enemyData.CurrentMP - enemyData.RequireMP));
            ObjectLevelDefinition definition = ((ObjectLevelDefinition)mpDef.LevelArray[enemyData.CurrentMPLevel]);
            enemyData.GenMPRate = double.Parse(definition.GetAttributeValue("genRateInSecond"));
            enemyData.RequireMP = double.Parse(definition.GetAttributeValue("requireMP"));
            enemyData.Capacity = double.Parse(definition.GetAttributeValue("capacity"));

            Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
            if (genMPRateChangeEvent != null)
            {
                genMPRateChangeEvent(UnitOwner.Enemy, (float)enemyData.GenMPRate);
            }
            PlayUpLevelEffect(UnitOwner.Enemy);

            return true;
        }

        return false;
    }

    public void ChangeMPBar(Color color)
    {
        mpBar.color = color;
    }

    public void PlayDebuffEffect(bool trigger)
    {
        debuffIcon.enabled = trigger;
        // The tween is reset before it is enabled, so the fade starts over each time it is turned
        // on.
        debuffTweenAlpha.Reset();
        debuffTweenAlpha.enabled = trigger;
    }

    public void PlayUpLevelEffect(UnitOwner unitOwner)
    {
        // Without the prefab, only a warning is logged.
        if (this.levelup == null)
        {
            Debug.LogWarning("Missing Levelup prefab");
            return;
        }

        Hero summonedHero = unitOwner == UnitOwner.Player ? unitManager.SummonedHero : unitManager.SummonedEnemyHero;
        // The effect spawns at that side's summoned hero and is parented to it, so it moves with
        // the hero.
        GameObject go = (GameObject)Instantiate(this.levelup, summonedHero.transform.position, Quaternion.identity);
        go.transform.parent = summonedHero.transform;

    }

    /// <summary>
    /// Overwrites the player's MP state from the given data. The level marker is not moved here.
    /// </summary>
    public void SyncMPInfo(MPData mpData)
    {
        playerMP = mpData.CurrentMP;
        currentMPLevel = mpData.CurrentMPLevel;
        genMPRate = mpData.GenMPRate;
        requireMP = mpData.RequireMP;
        capacity = mpData.Capacity;
    }

    public void HandleRequestUpgradeMP(byte eventCode, Hashtable evData)
    {
        // Events carrying other request codes are ignored.
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.UpgradeMP, evData))
        {
            return;
        }

        if (!evData.Contains((int)ParamKeyUpgradeMP.IsHostUpgrade))
        {
            Debug.Log("Require ParamKeyDataSync not found");
            return;
        }

        // If the host upgraded, this side only plays the opponent's effect. Otherwise it tries the
        // enemy upgrade and replies with the result and the enemy's data. Hashtable.Add throws if
        // the event already holds those keys.
        if ((bool)evData[(int)ParamKeyUpgradeMP.IsHostUpgrade])
        {
            PlayUpLevelEffect(UnitOwner.Enemy);
        }
        else
        {
            bool isSuccess = UpgradeEnemyMp();

            evData.Add(ParamKeyUpgradeMP.UpgradeSuccess, isSuccess);
            evData.Add(ParamKeyUpgradeMP.MPData, enemyData);
            Manager.ResponseManager.SendResponseUpgradeMP(evData);
        }
    }
}
