/*
 * Parses the package definition XML once and splits it into three cached lists using the base
 * class's attribute filter. The first comes from an empty filter, the second from unitType equal
 * to the Gems name of BuyUnit, and the third from unitType equal to the Coins name. Each getter
 * loads the definitions first if they are not loaded yet, then returns its cached list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// For handle Hero package definition xml
/// </summary>
public class PackageConfiguration : Configuration
{
    public const string KEY_PACKAGE_TYPE = "packageType";
    public const string KEY_UNIT_TYPE = "unitType";
    public const string KEY_ICON = "icon";
    public const string KEY_QUANTITY = "quantity";
    public const string KEY_PRICE = "price";

    public TextAsset packageDefinitionXmlName;

    private ArrayList packageList;

    private ArrayList gemPackageList;

    private ArrayList coinPackageList;

    public PackageConfiguration()
    {
    }

    // Use this for initialization
    private void Awake()
    {
        configType = global::ConfigType.Package;
        LoadDefinitions();
    }

    public void LoadDefinitions()
    {
        DefinitionXMLName = packageDefinitionXmlName;
        base.ParseDefinitions();
        // One filter dictionary is reused and cleared before each new criterion, so the earlier
        // unitType entry does not carry over into the next list.
        Dictionary<string, string> filterDict = new Dictionary<string, string>();

        packageList = filterByAttributeMap(filterDict);

        filterDict.Clear();
        filterDict.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(BuyUnit), BuyUnit.Gems));

        gemPackageList = filterByAttributeMap(filterDict);

        filterDict.Clear();
        filterDict.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(BuyUnit), BuyUnit.Coins));

        coinPackageList = filterByAttributeMap(filterDict);

        DefinitionsLoaded = true;
    }

    public ArrayList GetPackageList()
    {
        if (!DefinitionsLoaded)
        {
            LoadDefinitions();
        }
        return packageList;
    }

    public ArrayList GetGemPackageList()
    {
        if (!DefinitionsLoaded)
        {
            LoadDefinitions();
        }

        return gemPackageList;
    }

    public ArrayList GetCoinPackageList()
    {
        if (!DefinitionsLoaded)
        {
            LoadDefinitions();
        }

        return coinPackageList;
    }
}
