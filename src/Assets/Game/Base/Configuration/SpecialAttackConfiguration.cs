/*
 * Reads special-attack definitions from an XML text asset and applies them to heroes and attack
 * actions. Lookups filter the definitions by owner and, optionally, by unlock level. One
 * SetupConfig overload attaches definitions to a hero by key; the other fills an action's power,
 * critical rate, buffs and special settings from one level of a definition. The action's runtime
 * type picks which attribute names are read, through the nested AttackType enum whose values index
 * the key arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialAttackConfiguration : Configuration
{
    private const string KEY_OWNER = "owner";
    private const string KEY_UNLOCK_LEVEL = "unlockLevel";
   

    /// <summary>
    /// Each key array is indexed by the nested AttackType value (0 melee, 1 ranged, 2 power), so
    /// the array order must match the enum order.
    /// </summary>
    public readonly string[] KEY_ATTACK_DAMAGE = new string[] { 
        "attackDamage", "rangeAtkDamage", "powerAtkDamage"
    };
    public readonly string[] KEY_ATTACK_HIT_COUNT = new string[] { 
        "attackHitCount", "rangeHitCount", "powerHitCount"
    };

    public readonly string[] KEY_ATTACK_CRITICAL = new string[] { 
        "attackCritical", "rangeAtkCritical", "powerAtkCritical"
    };

    public readonly string[] KEY_SPECIAL_ATTACK_KEY = new string[]{ 
        "summonPool", "summonHpLimit", "chance"
    };

    public readonly string KEY_DURATION_KEY = "duration";

    private const string KEY_SP_OWNER = "owner";
    public TextAsset spAttacklDefinitionXMLName;

    public SpecialAttackConfiguration()
    {
    }

    private void Awake()
    {
        configType = global::ConfigType.SpecialAttack;
        LoadDefinitions();
    }

    public void LoadDefinitions()
    {
        DefinitionXMLName = spAttacklDefinitionXMLName;
        base.ParseDefinitions();

        DefinitionsLoaded = true;
    }

    /// <summary>
    /// Returns the definitions whose owner attribute equals the hero key, converted from ArrayList
    /// to a typed list.
    /// </summary>
    public List<Definition> GetHeroSPList(string heroKey)
    {
        if (!DefinitionsLoaded)
        {
            LoadDefinitions();
        }

        Dictionary<string, string> attributeFilter = new Dictionary<string, string>();
        attributeFilter.Add(KEY_OWNER, heroKey);
        ArrayList resultList = filterByAttributeMap(attributeFilter);

        return Extensions.ArrayToList<Definition>(resultList);
    }

    /// <summary>
    /// Appends the definition for each key to the given hero's SpDef in list order, then returns
    /// the same hero object.
    /// </summary>
    public Hero SetupConfig(Definition unitDef, Hero paramHero, List<string> spKey)
    {
        Hero hero = paramHero;

        for (int i = 0; i < spKey.Count; i++)
        {
            hero.SpDef.Add(GetDefinitionByInternalKey(spKey[i]));
        }

        return hero;
    }

    public Action SetupConfig(Definition spDef, Action action, int level)
    {
        // level is one-based: level 1 reads LevelArray[0], and level 0 or a level past the count
        // throws.
        ObjectLevelDefinition levelDef = (ObjectLevelDefinition)spDef.LevelArray[level - 1];
        AttackType type = AttackType.Melee;

        // RangedAttack selects the range keys, PowerAttack and SpecialAttack share the power keys,
        // and any other action reads the melee keys. For example, a ranged action reads
        // rangeAtkDamage and rangeAtkCritical.
        if (action is RangedAttack)
        {
            type = AttackType.Range;
        }
        else if (action is PowerAttack || action is SpecialAttack)
        {
            type = AttackType.Power;
        }

        // The damage attribute for the chosen type is required and must parse as a float. Critical
        // rate is optional and stays unchanged when absent.
        action.Power = float.Parse(levelDef.GetAttributeValue(KEY_ATTACK_DAMAGE[(int)type]));

        if (levelDef.HasAttribute(KEY_ATTACK_CRITICAL[(int)type]))
        {
            action.CriticalRate = float.Parse(levelDef.GetAttributeValue(KEY_ATTACK_CRITICAL[(int)type]));
        }

        action.BuffDataList = RetrieveSPBuffData(spDef, levelDef);

        // Special attacks also receive whichever of summonPool, summonHpLimit and chance the level
        // defines, as raw strings. Keys the level lacks are left out.
        if (action is SpecialAttack)
        {
            Dictionary<string, string> specialConfig = new Dictionary<string, string>();

            foreach (string key in KEY_SPECIAL_ATTACK_KEY)
            {
                if (levelDef.HasAttribute(key)) {
                specialConfig.Add(key, levelDef.GetAttributeValue(key));
                }
            }

            ((SpecialAttack)action).SpecialKeyConfig = specialConfig;
        }

        return action;
    }
    public ArrayList GetSpUnitListByUnlockLevel(string owner, int unlockLevel)
    {
        if (!DefinitionsLoaded)
        {
            LoadDefinitions();
        }

        Dictionary<string, string> filter = new Dictionary<string, string>();
        filter.Add(KEY_OWNER, owner);
        filter.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
        ArrayList results = filterByAttributeMap(filter);

        return results;
    }

    /// <summary>
    /// Because this enum is nested, it hides any other AttackType inside this class. Its values
    /// index the key arrays above.
    /// </summary>
    enum AttackType
    {
        Melee,
        Range,
        Power,
    }
    /// <summary>
    /// Builds at most one buff, from the definition's "buff" child, and returns null when there is
    /// no such child. For duration, chance and value, a level attribute overrides the buff's base
    /// attribute; for example, a level duration of 5 wins over a base of 3. Whichever text is
    /// chosen must parse as a float.
    /// </summary>
    private List<BuffData> RetrieveSPBuffData(Definition spDef, ObjectLevelDefinition levelDef)
    {
        if (spDef.ChildObjectMap != null && spDef.ChildObjectMap.ContainsKey("buff")) {
            List<BuffData> buffArray = new List<BuffData>();
            Definition buffDef = (Definition)spDef.ChildObjectMap["buff"];
            BuffData buff = new BuffData();

            buff.id = buffDef.GetAttributeValue("id");
            buff.visualEffectName = buffDef.GetAttributeValue("visualEffectName");
            buff.name = buffDef.GetAttributeValue("name");

            if (levelDef.GetAttributeValue("duration") != null) {
                buff.length = float.Parse(levelDef.GetAttributeValue("duration"));
            } else {
                buff.length = float.Parse(buffDef.GetAttributeValue("duration"));
            }

            if (levelDef.GetAttributeValue("chance") != null) {
                buff.chance = float.Parse(levelDef.GetAttributeValue("chance"));
            } else {
                buff.chance = float.Parse(buffDef.GetAttributeValue("chance"));
            }

            if (levelDef.GetAttributeValue("value") != null) {
                buff.value = float.Parse(levelDef.GetAttributeValue("value"));
            } else {
                buff.value = float.Parse(buffDef.GetAttributeValue("value"));
            }

            buffArray.Add(buff);
            return buffArray;
        }
        return null;
    }
}
