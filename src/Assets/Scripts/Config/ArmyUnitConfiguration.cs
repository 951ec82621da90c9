/*
 * Loads the unit definitions from armyUnitDefinitionXMLName and splits them by unitType into
 * player and enemy lists, and configures a Character from a unit, optionally at a level. Each
 * getter loads the definitions first if they are not loaded yet. SetupConfig reads each stat from
 * the level when the level sets it, otherwise from the unit, and applies them to the character and
 * to its attack and spell components.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;

// The units of both sides: heroes, auto heroes, summon units and enemies.
public class ArmyUnitConfiguration : Configuration, IConfiguration
{
    private const string KEY_UNIT_TYPE = "unitType";
    private const string KEY_UNLOCK_LEVEL = "unlockLevel";
    private const string KEY_SUMMON_LIST = "SummonList";

    public TextAsset armyUnitDefinitionXMLName;
    private ArrayList armyUnitList;
    private ArrayList enemyUnitList;
    private ArrayList autoHeroList;
    /// <summary>
    /// The getters hand out these lists themselves, so a caller that changes one changes it for
    /// every later caller.
    /// </summary>
    private ArrayList summonableUnitList;

    private void Awake()
    {
        configType = ConfigType.ArmyUnit;
        LoadDefinitions();
    }

    public void LoadDefinitions()
    {
        DefinitionXMLName = armyUnitDefinitionXMLName;
        ParseDefinitions();

        // Each filter returns a list sorted by Id; armyUnitList is heroes first, then auto heroes,
        // then summon units, and enemyUnitList is enemy units then bosses.
        autoHeroList = FilterByUnitType(UnitType.SummonHero);
        summonableUnitList = FilterByUnitType(UnitType.SummonUnit);
        armyUnitList = FilterByUnitType(UnitType.Hero);
        armyUnitList.AddRange(autoHeroList);
        armyUnitList.AddRange(summonableUnitList);
        enemyUnitList = FilterByUnitType(UnitType.EnemyUnit);
        enemyUnitList.AddRange(FilterByUnitType(UnitType.Boss));
        DefinitionsLoaded = true;
    }

    private ArrayList FilterByUnitType(UnitType unitType)
    {
        Dictionary<string, string> attrMap = new Dictionary<string, string>();
        // The unitType attribute must hold the enum name as written, for example "SummonHero".
        attrMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), unitType));
        return filterByAttributeMap(attrMap);
    }

    // Heroes, auto heroes and summon units: the player's side.
    public ArrayList GetArmuUnitList()
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        return armyUnitList;
    }

    public ArrayList GetEnemyUnitList()
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        return enemyUnitList;
    }

    public ArrayList GetAutoHeroList()
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        return autoHeroList;
    }

    public ArrayList GetSummonableUnitList()
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        return summonableUnitList;
    }

    public ArrayList GetSummonUnitListByUnlockLevel(int unlockLevel)
    {
        if (!DefinitionsLoaded) LoadDefinitions();

        Dictionary<string, string> attrMap = new Dictionary<string, string>();
        attrMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.SummonUnit));
        // Compared as text: level 3 matches "3", not "03".
        attrMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
        return filterByAttributeMap(attrMap);
    }

    public bool IsUnitKey(string key)
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        // Only keys at the top of the definitions count.
        return DefParser.GetChildObjectMap().ContainsKey(key);
    }

    public Character SetupConfig(Definition unitDef, Character paramChar)
    {
        return SetupConfig(unitDef, paramChar, -1);
    }

    // Sets the character's life, speed and actions from the unit, overridden by the given level (-1: the unit's own values).
    public Character SetupConfig(Definition unitDef, Character paramChar, int level)
    {
        Character character = paramChar;

        try
        {
            // Level 1 is the first entry of LevelArray. A level out of range, 0 included, throws
            // ArgumentOutOfRangeException, which the ArgumentException handler below catches, so
            // the character comes back unchanged.
            ObjectLevelDefinition levelDef = level == -1 ? null : (ObjectLevelDefinition)unitDef.LevelArray[level - 1];

            string value = GetValue(unitDef, levelDef, "maxLife");
            if (value != null)
            {
                character.MaxHp = float.Parse(value);
                // A new maxLife also refills life to it.
                character.Hp = character.MaxHp;
            }
            value = GetValue(unitDef, levelDef, "moveSpeed");
            if (value != null)
            {
                character.MoveSpeed = float.Parse(value);
            }
            value = GetValue(unitDef, levelDef, "resistCritical");
            if (value != null)
            {
                character.ResistCritical = float.Parse(value);
            }

            // Replaced on every call, so earlier items are dropped.
            character.BasicItemDict = new Dictionary<string, Dictionary<string, string>>();
            character.ItemList = new Dictionary<string, float>();

            SetupAction(character.GetComponent<MeleeAttack>(), unitDef, levelDef, "attackDamage", "attackCritical");
            SetupAction(character.GetComponent<RangedAttack>(), unitDef, levelDef, "rangeAtkDamage", "rangeAtkCritical");
            SetupAction(character.GetComponent<PowerAttack>(), unitDef, levelDef, "powerAtkDamage", "powerAtkCritical");
            // Healing has no critical key; a missing component is skipped in SetupAction.
            SetupAction(character.GetComponent<HealingSpell>(), unitDef, levelDef, "rangeHeal", null);

            RangedAttack ra = character.GetComponent<RangedAttack>();
            value = GetValue(unitDef, levelDef, "rangeAtkIntervalTime");
            if (ra != null && value != null)
            {
                ra.interval = float.Parse(value);
            }

            // a summoner gets the units that its wave lists under it (LevelConfiguration puts them in SummonList)
            SummoningSpell summoningSpell = character.GetComponent<SummoningSpell>();
            Dictionary<string, string> summonList = unitDef.AttributeMap[KEY_SUMMON_LIST] as Dictionary<string, string>;
            if (summoningSpell != null && summonList != null)
            {
                foreach (KeyValuePair<string, string> summon in summonList)
                {
                    // The count is parsed on each pass; e.g. a value of "3" adds the key three
                    // times, each without its first two characters.
                    for (int i = 0; i < int.Parse(summon.Value); i++)
                    {
                        summoningSpell.AddSummonKey(summon.Key.Substring(2));
                    }
                }
            }
        }
        catch (ArgumentException ae)
        {
            // Argument errors, including a null value given to float.Parse, end the setup where
            // they occur: fields set before stay set and the character is still returned. A
            // malformed number throws FormatException, which is not caught here.
            Debug.LogWarning("** EXCEPTION :" + ae.Message + " Configuration Error");
        }

        return character;
    }

    private void SetupAction(Action action, Definition unitDef, ObjectLevelDefinition levelDef, string damageKey, string criticalKey)
    {
        if (action == null)
        {
            return;
        }
        string value = GetValue(unitDef, levelDef, damageKey);
        if (value != null)
        {
            action.Power = float.Parse(value);
        }
        value = criticalKey == null ? null : GetValue(unitDef, levelDef, criticalKey);
        if (value != null)
        {
            action.CriticalRate = float.Parse(value);
        }
        // Each configured action gets its own new buff list, or null when the unit has no buff.
        action.BuffDataList = RetrieveBuffData(unitDef, levelDef);
    }

    private string GetValue(Definition def, ObjectLevelDefinition levelDef, string name)
    {
        // The level wins: with maxLife 300 on the unit and 500 on level 2, level 2 gives 500.
        return levelDef != null && levelDef.HasAttribute(name) ? levelDef.GetAttributeValue(name) : def.GetAttributeValue(name);
    }

    private List<BuffData> RetrieveBuffData(Definition def, ObjectLevelDefinition levelDef)
    {
        if (def.ChildObjectMap != null && def.ChildObjectMap.ContainsKey("buff"))
        {
            List<BuffData> buffDataList = new List<BuffData>();
            // Only the one child keyed "buff" is read, so the list holds at most one entry.
            Definition buffDef = (Definition)def.ChildObjectMap["buff"];
            BuffData data = new BuffData();
            data.id = buffDef.GetAttributeValue("id");
            data.visualEffectName = buffDef.GetAttributeValue("visualEffectName");
            data.name = buffDef.GetAttributeValue("name");
            // Duration, chance and value can be overridden by same-named level attributes, which
            // share one name space with the unit's; id, name and visualEffectName come only from
            // the buff. Each of the three must be present.
            data.length = float.Parse(GetValue(buffDef, levelDef, "duration"));
            data.chance = float.Parse(GetValue(buffDef, levelDef, "chance"));
            data.value = float.Parse(GetValue(buffDef, levelDef, "value"));
            buffDataList.Add(data);

            return buffDataList;
        }
        return null;
    }
}
