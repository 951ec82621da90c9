/*
 * Loads environment unit definitions from the assigned XML asset, keeps the Base unit definition
 * and the list of EnvUnit definitions, and applies a unit definition's stats to a Character.
 * SetupConfig first copies base attributes such as maxLife and the ranged attack values. When a
 * 1-based level is given, it then overrides them from that entry of the definition's LevelArray
 * and attaches buff data built by RetrieveBuffData. Awake loads the definitions; EnvUnitList and
 * GetEnvUnitListByUnlockLevel load on demand, while IsEnvUnitKey reads envUnitList directly.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Used to reference configuration definitions specifying the objects that
/// may be used in a game sequence.
/// </summary>
public class EnvUnitConfiguration : Configuration, IConfiguration
{
    private const string KEY_UNIT_TYPE = "unitType";
    private const string KEY_UNLOCK_LEVEL = "unlockLevel";

    public TextAsset levelDefinitionXMLName;
    private Definition baseDef;
    private ArrayList envUnitList;

    public Definition BaseDef
    {
        get
        {
            return baseDef;
        }
        set
        {
            baseDef = value;
        }
    }
    public ArrayList EnvUnitList
    {
        get
        {
            if (!DefinitionsLoaded)
            {
                LoadDefinitions();
            }
            return envUnitList;
        }
        set
        {
            envUnitList = value;
        }
    }


    private void Awake()
    {
        configType = ConfigType.EnvUnit;
        LoadDefinitions();
    }

    /// <summary>
    /// There is no DefinitionsLoaded check here, so each call reparses the asset and rebuilds both
    /// baseDef and envUnitList.
    /// </summary>
    public void LoadDefinitions()
    {
        DefinitionXMLName = levelDefinitionXMLName;
        ParseDefinitions();

        Dictionary<string, string> EnvAttrMap = new Dictionary<string, string>();
        EnvAttrMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.Base));
        ArrayList envDefList = filterByAttributeMap(EnvAttrMap);
        // Takes the first definition whose unitType is "Base"; with none, the ArrayList indexer
        // throws ArgumentOutOfRangeException.
        baseDef = (Definition)envDefList[0];

        EnvAttrMap.Clear();
        EnvAttrMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.EnvUnit));
        envUnitList = filterByAttributeMap(EnvAttrMap);
        DefinitionsLoaded = true;
    }


    /// <summary>
    /// Setups the config.
    /// </summary>
    /// <returns>
    /// The config.
    /// </returns>
    /// <param name='unitDef'>
    /// Unit def.
    /// </param>
    /// <param name='paramChar'>
    /// Parameter char.
    /// </param>
    public Character SetupConfig(Definition unitDef, Character paramChar)
    {
        // A level of -1 skips the level overrides and the buff data.
        return SetupConfig(unitDef, paramChar, -1);
    }

    public Character SetupConfig(Definition unitDef, Character paramChar, int level)
    {
        Character character = paramChar;

        try
        {
            // maxLife is optional here; when present, both MaxHp and Hp take it, so the character
            // starts at full health.
            if (unitDef.AttributeMap["maxLife"] != null)
            {
                character.MaxHp = float.Parse((string)unitDef.AttributeMap["maxLife"]);//血量改由升级控制
                character.Hp = character.MaxHp;//原patch nothing next version will change
            }

            // Replaces any item data the character already had with empty collections.
            character.BasicItemDict = new Dictionary<string, Dictionary<string, string>>();
            character.ItemList = new Dictionary<string, float>();

            RangedAttack ra = paramChar.GetComponent<RangedAttack>();

            // Ranged attack values are read only when the character has a RangedAttack component.
            if (ra != null)
            {
                ra.Power = float.Parse(unitDef.GetAttributeValue("rangeAtkDamage"));
                ra.interval = float.Parse(unitDef.GetAttributeValue("rangeAtkIntervalTime"));
                ra.CriticalRate = float.Parse(unitDef.GetAttributeValue("rangeAtkCritical"));
            }

            if (level != -1)
            {
                // LevelArray is zero-based while level is 1-based, so level 2 reads index 1.
                ObjectLevelDefinition levelDef = (ObjectLevelDefinition)unitDef.LevelArray[level - 1];

                if (levelDef.GetAttributeValue("maxLife") != null)
                {
                    character.MaxHp = float.Parse(levelDef.GetAttributeValue("maxLife", character.MaxHp));//血量改由升级控制
                    character.Hp = character.MaxHp;//原patch nothing next version will change
                }

                if (ra != null)
                {
                    ra.Power = float.Parse(levelDef.GetAttributeValue("rangeAtkDamage", ra.Power));
                    ra.interval = float.Parse(levelDef.GetAttributeValue("rangeAtkIntervalTime", ra.interval));
                    // BuffDataList becomes null when the definition has no buff child.
                    ra.BuffDataList = RetrieveBuffData(unitDef, levelDef);
                }

                if (levelDef.GetAttributeValue("resistCritical") != null)
                {
                    character.ResistCritical = float.Parse(levelDef.GetAttributeValue("resistCritical", character.ResistCritical));
                }
            }
        }
        catch (ArgumentException ae)
        {
            // float.Parse throws ArgumentNullException, a subclass of ArgumentException, on a null
            // string, so a missing attribute lands here and the character is returned with only
            // the values set before it. A FormatException from a malformed number is not caught.
            Debug.LogWarning("** EXCEPTION :" + ae.Message + " Configuration Error");
        }

        return character;
    }

    public bool IsEnvUnitKey(string key)
    {

        for (int i = 0; i < envUnitList.Count; i++)
        {
            // Compares upper-cased strings, so the match ignores case; a null key throws. This
            // needs definitions loaded first, because envUnitList is read without the lazy check.
            if (key.ToUpper().Equals(((Definition)envUnitList[i]).Key.ToUpper()))
            {
                return true; ;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the env unit list by unlock level because of unlock Level.
    /// </summary>
    /// <returns>
    /// The env unit list by unlock level.
    /// </returns>
    /// <param name='unlockLevel'>
    /// Unlock level.
    /// </param>
    public ArrayList GetEnvUnitListByUnlockLevel(int unlockLevel)
    {
        if (!DefinitionsLoaded) LoadDefinitions();

        Dictionary<string, string> envAttrMap = new Dictionary<string, string>();
        envAttrMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.EnvUnit));
        // The unlock level is passed as its decimal string, e.g. 5 becomes "5", together with
        // unitType EnvUnit.
        envAttrMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
        ArrayList list = filterByAttributeMap(envAttrMap);
        return list;
    }
    
    /// <summary>
    /// Builds a one-element list from the buff child object. id, visualEffectName and name come
    /// from the buff, while duration, chance and value come from the level when it defines them and
    /// from the buff otherwise. Returns null when there is no child object map or no buff entry.
    /// </summary>
    private List<BuffData> RetrieveBuffData(Definition def, ObjectLevelDefinition levelDef)
    {
        if (def.ChildObjectMap != null && def.ChildObjectMap.ContainsKey("buff"))
        {
            List<BuffData> buffDataList = new List<BuffData>();
            Definition buffDef = (Definition)def.ChildObjectMap["buff"];
            BuffData data = new BuffData();
            data.id = buffDef.GetAttributeValue("id");
            data.visualEffectName = buffDef.GetAttributeValue("visualEffectName");
            data.name = buffDef.GetAttributeValue("name");
            if (levelDef.GetAttributeValue("duration") != null)
            {
                data.length = float.Parse(levelDef.GetAttributeValue("duration"));
            }
            else
            {
                data.length = float.Parse(buffDef.GetAttributeValue("duration"));
            }

            if (levelDef.GetAttributeValue("chance") != null)
            {
                data.chance = float.Parse(levelDef.GetAttributeValue("chance"));
            }
            else
            {
                data.chance = float.Parse(buffDef.GetAttributeValue("chance"));
            }

            if (levelDef.GetAttributeValue("value") != null)
            {
                data.value = float.Parse(levelDef.GetAttributeValue("value"));
            }
            else
            {
                data.value = float.Parse(buffDef.GetAttributeValue("value"));
            }
        	
            buffDataList.Add(data);

            return buffDataList;
        }
        return null;
    }
}
