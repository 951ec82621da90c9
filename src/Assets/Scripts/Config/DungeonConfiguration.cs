/*
 * Loads dungeon definitions from the assigned XML asset and keeps them in a list indexed by
 * dungeon id minus one. It then builds a sorted list of extra stages from the ExtraStages
 * definition, combined with level definitions from Manager.LevelConfig. Stage queries read each
 * dungeon's levelConfig child, whose attributes map a stage number string such as "3" to a level
 * number string. LoadDefinitions must run before GetTotalStages, GetStagePointDefinition and
 * GetDungeonStageFromLevel, since those read definitions without loading it; GetStageLevel and
 * GetTotalDungeons load on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonConfiguration : Configuration
{
    private const string KEY_DUNGEON_INTERNAL_KEY = "dungeon";
    private const string KEY_LEVEL = "level";
    public const string KEY_LEVEL_CONFIG = "levelConfig";
    public const string KEY_POINT_POS_LIST = "pointPositions";
    public const string KEY_BOUNS_LIST = "ExtraStages";
    private List<Definition> definitions = null;
    /// <summary>
    /// Each entry pairs a parentStage number with the extra stage's level definition and its
    /// position string from pointPositions; after loading, the list is ordered by Utils.CompareKey
    /// on that number.
    /// </summary>
    private List<KeyValuePair<int, KeyValuePair<Definition, string>>> extraStages = null;

    public List<KeyValuePair<int, KeyValuePair<Definition, string>>> ExtraStages {
        get { return extraStages; }
        set { extraStages = value; }
    }

    public TextAsset dungeoDefinitionXMLName;
    /// <summary>
    /// Initializes a new instance of the <see cref="DungeonConfiguration"/> class.
    /// </summary>
    /// Note: Constructs cannot have unity game object references!
    public DungeonConfiguration()
    {
    }

    private void Start()
    {
        configType = ConfigType.Dungeon;
        LoadDefinitions();
    }

    public void LoadDefinitions()
    {
        // The flag is only set at the end of this method, so a load that throws in the extra-stage
        // block is retried on the next call.
        if (DefinitionsLoaded)
        {
            return;
        }
        DefinitionXMLName = dungeoDefinitionXMLName;
        ParseDefinitions();

        definitions = new List<Definition>();
        try {
            // Asks for dungeon001 up to dungeonN, where N is the root definition's child count. A
            // null result is skipped, and any exception stops the loop, logs a warning and keeps
            // the dungeons found so far.
            for (int i = 0; i < DefParser.GetTotalChildren(); i ++)
            {
                Definition definition = getDungeonSetting(i + 1);
                if (definition != null) definitions.Add(definition);
            }
        }catch(Exception e) {
            Debug.LogWarning(e.Message);                
        }

        
        
        /////////解析活动关///////////
        extraStages = new List<KeyValuePair<int, KeyValuePair<Definition, string>>>();
        Definition ExtraStagesDef = GetDefinitionByInternalKey(KEY_BOUNS_LIST);
        // pointPositions and levelConfig share keys: the same stage key gives the level internal
        // key in one and the position string in the other.
        Hashtable positonDefAttMap =  ((Definition)ExtraStagesDef.ChildObjectMap[KEY_POINT_POS_LIST]).AttributeMap;
        Definition levelConfigDef = (Definition)ExtraStagesDef.ChildObjectMap[KEY_LEVEL_CONFIG];
        List<KeyValuePair<int, string>> sortList = new List<KeyValuePair<int, string>>();
        Dictionary<string, KeyValuePair<Definition, string>> stageMap = new Dictionary<string, KeyValuePair<Definition, string>>(); ;
        foreach (DictionaryEntry item in levelConfigDef.AttributeMap)
        {
            Definition levelDef = Manager.LevelConfig.GetDefinitionByInternalKey((string)item.Value);
            // parentStage comes from the level definition's level_setting child and becomes the
            // sort key for extraStages.
            int parentStage = int.Parse((string)((Definition)levelDef.ChildObjectMap["level_setting"]).AttributeMap["parentStage"]);
            sortList.Add(new KeyValuePair<int, string>(parentStage, (string)item.Key));
            stageMap.Add((string)item.Key, new KeyValuePair<Definition, string>(levelDef, (string)positonDefAttMap[(string)item.Key]));
        }
        sortList.Sort(new Comparison<KeyValuePair<int, string>>(Utils.CompareKey));
        for (int i = 0; i < sortList.Count; i++)
        {
            KeyValuePair<int, string> sortKeyValue = sortList[i];
            extraStages.Add(new KeyValuePair<int, KeyValuePair<Definition, string>>(sortKeyValue.Key, stageMap[sortKeyValue.Value]));
        }
        /////////解析活动关///////////
        DefinitionsLoaded = true;
    }

    public Definition getDungeonSetting(int dungeonId)
    {
        ArrayList keyPath = new ArrayList();
        // Pads the id to three digits, so 7 becomes dungeon007 and 12 becomes dungeon012.
        keyPath.Add(KEY_DUNGEON_INTERNAL_KEY + dungeonId.ToString("000")); //this is the key value for each area. (007) id each area setting level info and so on.
        return GetDefinitionByKeyPath(keyPath);
    }

    public int GetTotalStages(int dungeonId)
    {
        Definition levelConfigDef = definitions[dungeonId - 1].ChildObjectMap[KEY_LEVEL_CONFIG] as Definition;
		if( levelConfigDef != null) {
        	return levelConfigDef.AttributeMap.Count;
		} else {
			return 0;
		}
    }

    public int GetStageLevel(int dungeonId, int stageId)
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        int levelNum = 0;

        // The bonus dungeon skips the levelConfig lookup, and its stage id is returned as the
        // level.
        if (dungeonId != LevelConfiguration.DUNGEON_BOUNS_STAGE)
        {
            Definition levelConfigDef = definitions[dungeonId - 1].ChildObjectMap[KEY_LEVEL_CONFIG] as Definition;
            if (levelConfigDef != null)
            {
                // Past the last stage, the value under key Count-1 plus one is returned; with 10
                // stages and stageId 12, this reads key "9" and adds 1.
                if (stageId > levelConfigDef.AttributeMap.Count)
                {
                    return int.Parse(levelConfigDef.AttributeMap[(levelConfigDef.AttributeMap.Count - 1).ToString()] as string) + 1;
                }
                return int.Parse(levelConfigDef.AttributeMap[stageId.ToString()] as string);
            }
        }
        else
        {
            levelNum = stageId;
        }
        return levelNum;
    }

    public Definition GetStagePointDefinition(int dungeonId)
    {
        return definitions[dungeonId - 1].ChildObjectMap[KEY_POINT_POS_LIST] as Definition;
    }

    public int[] GetDungeonStageFromLevel(int level)
    {
        // Scans dungeons in list order and stages 1..Count, returning the first match as {dungeon
        // Id attribute, stage number}, or null when no stage maps to the level.
        for (int i = 0; i < definitions.Count; i++)
        {
            Definition levelConfigDef = definitions[i].ChildObjectMap[KEY_LEVEL_CONFIG] as Definition;
            if (levelConfigDef != null)
            {
                for (int j = 0; j < levelConfigDef.AttributeMap.Count; j++)
                {
                    int value = int.Parse(levelConfigDef.AttributeMap[(j + 1).ToString()] as string);
                    if (value == level)
                    {
                        return new int[2] { definitions[i].Id, j + 1 };
                    }
                }
            }
        }
        return null;

    }

    public int GetTotalDungeons()
    {
        if (!DefinitionsLoaded)
        {
            LoadDefinitions();
        }
        return definitions.Count;
    }
}
