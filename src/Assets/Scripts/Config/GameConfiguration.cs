/*
 * Loads the game configuration from the assigned XML asset and caches, as supportList, the
 * definitions returned for ableUpgrade equal to "1"; Awake loads it, and the SupportList getter
 * loads it when not yet loaded.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Used to reference configuration definitions specifying the objects that
/// may be used in a game sequence.
/// </summary>
public class GameConfiguration : Configuration
{
    private const string KEY_ABLE_UPGRADE = "ableUpgrade";

    /// <summary>
    /// Public attribute names for replay award and limit factors; this class only declares them.
    /// </summary>
    public const string KEY_COINS_AWARD_FACTOR = "coinsAwardReplayFactor";
    public const string KEY_GEMS_AWARD_FACTOR = "gemsAwardReplayFactor";

    public const string KEY_COINS_LIMIT_FACTOR = "coinsLimitReplayFactor";
    public const string KEY_GEMS_LIMIT_FACTOR = "gemsLimitReplayFactor";
    public const string KEY_MP_LIMIT_FACTOR = "mpLimitReplayFactor";

    public const string KEY_ITEM_LIMIT_FACTOR = "itemsLimitReplayFactor";


    public TextAsset gameConfigXmlName;
    private ArrayList supportList;

    public ArrayList SupportList
    {
        get
        {
            if (!DefinitionsLoaded)
            {
                LoadDefinitions();
            }
            return supportList;
        }
        set
        {
            supportList = value;
        }
    }

    public void Awake()
    {
        configType = ConfigType.Game;
        LoadDefinitions();
    }

    /// <summary>
    /// There is no DefinitionsLoaded check here, so calling it again reparses the asset.
    /// </summary>
    public void LoadDefinitions()
    {
        DefinitionXMLName = gameConfigXmlName;
        ParseDefinitions();
        Dictionary<string, string> GameAttrMap = new Dictionary<string, string>();
        GameAttrMap.Add(KEY_ABLE_UPGRADE, "1");
        supportList = filterByAttributeMap(GameAttrMap);
        DefinitionsLoaded = true;
    }
}
