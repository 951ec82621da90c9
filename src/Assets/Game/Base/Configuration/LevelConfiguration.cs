/*
 * Turns level definitions parsed from an XML text asset into LevelDefinition objects for gameplay.
 * Awake sets the config type, takes the army unit configuration and parses the asset. The public
 * lookups map a dungeon and stage to a level number through the dungeon configuration, then build
 * a key such as "level007" or "levelB007" to find that level's definition. GetLevel copies the
 * level's settings, presets, item limits, displayed enemies and waves into a new LevelDefinition,
 * and keeps the last one built as a one-entry cache. Wave units are resolved against the army unit
 * configuration, which must be set before any wave is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class LevelConfiguration : Configuration
{
    private const string KEY_LEVEL_INTERNAL_KEY = "level";
    private const string KEY_BOUNS_INTERNAL_KEY = "levelB";
    private const string KEY_DISPLAY_ENEMY = "display_enemy";
    private const string KEY_PRESET = "preset";
    private const string KEY_ENABLE_ITEM = "enable_item";
    public const string KEY_LEVEL_WAVE_TIME_INTERVAL = "waveTimeInterval";
    public const string KEY_CRITICAL_WAVE = "criticalWave";
    private const string KEY_WAVE = "wave";

    /// <summary>
    /// Dungeon value that marks a bonus stage. The public lookups set the bonus flag only when the
    /// dungeon equals it, which switches the key prefix from "level" to "levelB".
    /// </summary>
    public const int DUNGEON_BOUNS_STAGE = -10;

    public TextAsset levelDefinitionXMLName;

    private Dictionary<string, ArrayList> levelArray;
    private ArmyUnitConfiguration unitConfiguration;
    /// <summary>
    /// Last LevelDefinition built by GetLevel. It is reused when the same level and bonus flag are
    /// requested again, and replaced on every cache miss.
    /// </summary>
    private LevelDefinition levelDefinition;
    /// <summary>
    /// Bonus flag of the cached definition, kept separately so that a bonus level and a normal
    /// level with the same number are not confused.
    /// </summary>
    private bool levelDefinitionBouns;


    public LevelConfiguration()
    {
    }

    public void Awake()
    {
        configType = global::ConfigType.Level;
        // Must be set before LoadWaveConfig runs, because wave units are checked and fetched
        // through it.
        unitConfiguration = Manager.ArmyUnitConfig;
        LoadDefinitions();
    }

    public void LoadDefinitions()
    {
        DefinitionXMLName = levelDefinitionXMLName;
        base.ParseDefinitions();

        DefinitionsLoaded = true;
    }

    public int GetTotalLevel()
    {
        // Counts the top-level children of the parsed XML. The lookups treat this count as the
        // highest level number and clamp larger requests to it.
        return DefParser.GetTotalChildren();
    }

    public bool IsBounsStage(string key)
    {
        // Only the prefix is tested, so "levelB012" is a bonus key and "level012" is not.
        if (key.StartsWith(KEY_BOUNS_INTERNAL_KEY))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets the level setting.
    /// For tutorial only!
    /// </summary>
    /// <returns>The level setting.</returns>
    /// <param name="levelStage">Level stage.</param>
    public Definition GetLevelSetting(int levelStage)
    {
        // Passes the stage straight through as a normal level number, skipping the
        // dungeon-to-level mapping that the two-argument overloads use.
        return GetLevelSetting(false, levelStage);
    }

    /// <summary>
    /// Gets the level setting.
    /// </summary>
    /// <param name="dungeon">Dungeon.</param>
    /// <param name="stage">Stage.</param>
    public Definition GetLevelSetting(int dungeon, int stage)
    {
        bool boun = dungeon == DUNGEON_BOUNS_STAGE ;
        int levelstage = Manager.DungeonConfig.GetStageLevel(dungeon, stage);

        return GetLevelSetting(boun, levelstage);
    }


    private Definition GetLevelSetting(bool bounsStage, int levelStage)
    {
        // Requests past the last level fall back to the last one: with 30 levels, stage 45 gives
        // 30. ToString("000") pads to three digits, so 7 becomes "level007" or "levelB007".
        int level = Math.Min(levelStage, GetTotalLevel());

        ArrayList path = new ArrayList();
        if (bounsStage)
        {
            path.Add(KEY_BOUNS_INTERNAL_KEY + level.ToString("000"));
        }
        else
        {
            path.Add(KEY_LEVEL_INTERNAL_KEY + level.ToString("000"));
        }
        // The path descends from the level node into its level_setting child, so this returns that
        // sub-definition rather than the whole level.
        path.Add("level_setting");

        return GetDefinitionByKeyPath(path);
    }

    /// <summary>
    /// Gets the level.
    /// </summary>
	/// <param name="dungeon">Dungeon.</param>
	/// <param name="stage">Stage.</param>
	public LevelDefinition GetLevel(int dungeon, int stage)
    {
		bool boun = dungeon == DUNGEON_BOUNS_STAGE;
		int levelstage = Manager.DungeonConfig.GetStageLevel(dungeon, stage);

		return GetLevel(boun, levelstage);
    }

    private LevelDefinition GetLevel(bool bounsStage, int levelStage)
    {
        // A cache hit needs both the stored level number and the bonus flag to match.
        if (levelDefinition != null && levelDefinition.Level == levelStage && levelDefinitionBouns == bounsStage)
        {
            return levelDefinition;
        }

        int level = Math.Min(levelStage, GetTotalLevel());

        Definition definition = null;
        if (bounsStage)
        {
            definition = GetDefinitionByInternalKey(KEY_BOUNS_INTERNAL_KEY + level.ToString("000"));
        }
        else
        {
            definition = GetDefinitionByInternalKey(KEY_LEVEL_INTERNAL_KEY + level.ToString("000"));
        }
        Hashtable childMap = definition.ChildObjectMap;

        levelDefinition = new LevelDefinition();

        foreach (string key in childMap.Keys)
        {
            switch (key)
            {
                case "level_setting":
                    // The attributes of level_setting become LevelSetting; MPGenerator reads
                    // "defaultMP" from it.
                    levelDefinition.LevelSetting = ConvertHashToDict(((Definition)childMap[key]).AttributeMap);

                    Hashtable settingChildMap = ((Definition)childMap[key]).ChildObjectMap;
                    // The preset block is optional. When present, its own attributes go to
                    // PresetSetting and each known child is copied below.
                    if (settingChildMap != null && settingChildMap.ContainsKey(KEY_PRESET))
                    {
                        levelDefinition.PresetSetting = ConvertHashToDict(((Definition)settingChildMap[KEY_PRESET]).AttributeMap);

                        Definition presetDef = (Definition)settingChildMap[KEY_PRESET];
                        foreach (string presetKey in presetDef.ChildObjectMap.Keys)
                        {
                            switch (presetKey)
                            {
                                case "presetType":
                                    Dictionary<string, Preset> presetTypeDict = new Dictionary<string, Preset>();
                                    Hashtable presetTypeHash = ((Definition)presetDef.ChildObjectMap["presetType"]).AttributeMap;
                                    foreach (string presetTypeKey in presetTypeHash.Keys)
                                    {
                                        // Each attribute value must be the exact name of a Preset
                                        // member, or Enum.Parse throws and the level fails to
                                        // load.
                                        presetTypeDict.Add(presetTypeKey, (Preset)Enum.Parse(typeof(Preset), (string)presetTypeHash[presetTypeKey]));
                                    }
                                    levelDefinition.PresetType = presetTypeDict;
                                    break;

                                case "hero":
                                    levelDefinition.PresetHero = ConvertHashToDict(((Definition)presetDef.ChildObjectMap["hero"]).AttributeMap);
                                    break;

                                case "army":
                                    levelDefinition.PresetArmy = ConvertHashToDict(((Definition)presetDef.ChildObjectMap["army"]).AttributeMap);
                                    break;

                                case "skill":
                                    levelDefinition.PresetSkill = ConvertHashToDict(((Definition)presetDef.ChildObjectMap["skill"]).AttributeMap);
                                    break;
                            }
                        }
                    }

                    break;

                case KEY_ENABLE_ITEM:
                    levelDefinition.LimitedItem = ConvertHashToDict(((Definition)childMap[key]).AttributeMap);
                    break;

                case KEY_DISPLAY_ENEMY:
                    levelDefinition.DisplayEnemy = ConvertHashToDict(((Definition)childMap[key]).AttributeMap);
                    break;
            }

            // The switch above matches names exactly, but the wave child is matched
            // case-insensitively, so both "wave" and "WAVE" load.
            if (KEY_WAVE.ToUpper().Equals(key.ToUpper()))
            {

                ArrayList waveLists = LoadWaveConfig((Definition)childMap[key]);
                levelDefinition.AddWaveList(waveLists);
            }

        }

        // Level and flag are recorded after all children are read. The stored number is the
        // clamped one, and that is the value the cache check compares against.
        levelDefinition.Level = level;
        levelDefinitionBouns = bounsStage;

        return levelDefinition;
    }

    /// <summary>
    /// Builds one WaveDefinition per WaveArray entry, reading entries by the generated keys
    /// "wave01", "wave02" and so on up to the array's count, so the keys must run from 01 without
    /// gaps. Within a wave, UnitKey and UnitCount are parallel lists indexed together.
    /// </summary>
    public ArrayList LoadWaveConfig(Definition definition)
    {
        ArrayList waveLists = new ArrayList();
        Hashtable waveArray = definition.WaveArray;

        for (int i = 0; i < waveArray.Count; i++)
        {
            string waveIndexKey = KEY_WAVE + (i + 1).ToString("00");
            WaveLevelDefinition waveLevelDefinition = (WaveLevelDefinition)waveArray[waveIndexKey];
            WaveDefinition waveDefinition = new WaveDefinition();

            for (int j = 0; j < waveLevelDefinition.UnitKey.Count; j++)
            {
                string key = waveLevelDefinition.UnitKey[j];
                // Counts are stored as text and must parse as integers.
                int count = int.Parse(waveLevelDefinition.UnitCount[j]);

                // Keys the unit configuration does not recognise are skipped without error and add
                // no army to the wave.
                if (unitConfiguration.IsUnitKey(key))
                {
                    Definition unitDef = unitConfiguration.GetDefinitionByInternalKey(key);

                    // For summoner units, the summon list comes from the wave's ChildUnitMap under
                    // the unit key plus its one-based position in three digits: unit "orc" at
                    // index 0 reads "orc001". The list is written into the unit definition's
                    // AttributeMap and replaces any earlier SummonList.
                    if (unitDef.AttributeMap["attackType"].Equals(Enum.GetName(typeof(AttackType), AttackType.Summoner)))
                    {
                        if (unitDef.AttributeMap.ContainsKey("SummonList"))
                        {
                            unitDef.AttributeMap["SummonList"] = waveLevelDefinition.ChildUnitMap[key + (j + 1).ToString("000")];
                        }
                        else
                        {
                            unitDef.AttributeMap.Add("SummonList", waveLevelDefinition.ChildUnitMap[key + (j + 1).ToString("000")]);
                        }
                    }

                    waveDefinition.AddArmy(unitDef, count);
                }
            }

            // Attribute names are compared case-insensitively. waveTimeInterval sets WaveInterval
            // and criticalWave sets CriticalWave; other attributes are ignored, and a missing one
            // leaves the WaveDefinition default.
            foreach (string waveAttributeKey in waveLevelDefinition.GetAttributeKeys())
            {
                if (KEY_LEVEL_WAVE_TIME_INTERVAL.ToUpper().Equals(waveAttributeKey.ToUpper()))
                {
                    waveDefinition.WaveInterval = int.Parse(waveLevelDefinition.GetAttributeValue(waveAttributeKey));

                }
                if (KEY_CRITICAL_WAVE.ToUpper().Equals(waveAttributeKey.ToUpper()))
                {
                    waveDefinition.CriticalWave = int.Parse(waveLevelDefinition.GetAttributeValue(waveAttributeKey));

                }
            }
            waveLists.Add(waveDefinition);

        }
        return waveLists;
    }

    /// <summary>
    /// Copies a Hashtable into a string-keyed dictionary. Each key and value is cast to string, so
    /// a non-string entry throws InvalidCastException. An empty table yields an empty dictionary.
    /// </summary>
    protected Dictionary<string, string> ConvertHashToDict(Hashtable hashtable)
    {
        Dictionary<string, string> attributeDict = new Dictionary<string, string>();

        foreach (string key in hashtable.Keys)
        {
            attributeDict.Add(key, (string)hashtable[key]);
        }

        return attributeDict;
    }
}
