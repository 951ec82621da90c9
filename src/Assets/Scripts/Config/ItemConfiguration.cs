/*
 * Loads item definitions from the assigned XML asset and caches six ArrayLists, each the result of
 * filterByAttributeMap with a different map of itemType, PVE and PVP values. Awake loads them, and
 * the Get methods reload on demand, but BeforeItemList and CoinItemList return their fields
 * without that check.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ItemConfiguration : Configuration
{
	/// <summary>
	/// These slot and set limits are only declared here, for use by other code.
	/// </summary>
	public const int PVE_ITEM_SLOT_LIMIT = 1;
    public const int PVP_ITEM_SLOT_LIMIT = 4;

    public const int ITEM_SET_LIMTT = 2;
	
	public const string KEY_ITEM_TYPE = "itemType";
	public const string KEY_IS_PVE = "PVE";
	public const string KEY_IS_PVP = "PVP";
	public const string KEY_ITEM_APPEAR_DURATION = "appearDuration";
	public const string KEY_ITEM_RESOURCE_NAME = "resourceName";
	public const string KEY_ITEM_BOX_A = "Box";
	public const string KEY_ITEM_BOX_B = "BoxB";
    public const string KEY_ITEM_HIDDEN = "hidden";

    private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	
	public const string KEY_ITEM_COINS = "Coins";
	public TextAsset itemDefinitionXmlName;
	
	private ArrayList itemList;
	private ArrayList sharedInGameItemList;
	private ArrayList pveInGameItemList;
	private ArrayList pvpInGameItemList;

	private ArrayList beforeItemList;
	private ArrayList coinItemList;

    /// <summary>
    /// Returns the cached field without loading, so it is null until LoadDefinitions has run.
    /// </summary>
    public ArrayList BeforeItemList
    {
        get
        {
            return beforeItemList;
        }
        set
        {
            beforeItemList = value;
        }
    }
    public ArrayList CoinItemList
    {
        get
        {
            return coinItemList;
        }
        set
        {
            coinItemList = value;
        }
    }


    void Awake()
	{
        configType = ConfigType.Item;
        LoadDefinitions();
    }

	/// <summary>
	/// There is no DefinitionsLoaded check here, so each call reparses the asset and rebuilds every
	/// list.
	/// </summary>
	public void LoadDefinitions()
	{
		DefinitionXMLName = itemDefinitionXmlName;
        ParseDefinitions();

		Dictionary<string, string> ItemAttrMap = new Dictionary<string, string>();
		// An empty map is passed, and the result is kept as the full item list.
		itemList = filterByAttributeMap (ItemAttrMap);
		
		ItemAttrMap.Clear();
		ItemAttrMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType),ItemType.InGame));
		// The three InGame maps differ only in the PVE/PVP flags: 1/1 here, then 1/0 for
		// pveInGameItemList and 0/1 for pvpInGameItemList.
		ItemAttrMap.Add(KEY_IS_PVE, "1");
		ItemAttrMap.Add(KEY_IS_PVP, "1");
		sharedInGameItemList = filterByAttributeMap(ItemAttrMap);
		
		ItemAttrMap.Clear();
		ItemAttrMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType),ItemType.InGame));
		ItemAttrMap.Add(KEY_IS_PVE, "1");
		ItemAttrMap.Add(KEY_IS_PVP, "0");
		pveInGameItemList = filterByAttributeMap(ItemAttrMap);

        ItemAttrMap.Clear();
		ItemAttrMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType),ItemType.InGame));
		ItemAttrMap.Add(KEY_IS_PVE, "0");
		ItemAttrMap.Add(KEY_IS_PVP, "1");
		pvpInGameItemList = filterByAttributeMap(ItemAttrMap);
		
		
		ItemAttrMap.Clear();
		ItemAttrMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType),ItemType.BeforeGame));
		// The BeforeGame and Currency lists filter on itemType alone.
		beforeItemList = filterByAttributeMap(ItemAttrMap);
		
		ItemAttrMap.Clear();
		ItemAttrMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType),ItemType.Currency));
		coinItemList = filterByAttributeMap(ItemAttrMap);
		
		DefinitionsLoaded = true;
	}
	
	/// <summary>
	/// Gets the list of items.
	/// </summary>
	/// <returns>
	/// The item list.
	/// </returns>
	public ArrayList GetItemList()
	{
        if (!DefinitionsLoaded)
        {
			LoadDefinitions();
		}
		return itemList;
	}
	
	
	/// <summary>
	/// Like the other Get methods, this loads first when DefinitionsLoaded is false.
	/// </summary>
	public ArrayList GetSharedInGameItemList()
	{
		if( !DefinitionsLoaded )
		{
			LoadDefinitions();
		}
		return sharedInGameItemList;
	}

    public ArrayList GetPVEInGameItemList()
	{
		if( !DefinitionsLoaded )
		{
		    LoadDefinitions();
		}
		return pveInGameItemList;
	}

    public ArrayList GetPVPInGameItemList()
	{
		if( !DefinitionsLoaded )
		{
		    LoadDefinitions();
		}
		return pvpInGameItemList;
	}

    /// <summary>
    /// Filters on unlockLevel alone, passed as its decimal string, so items of any itemType can be
    /// returned; the map is built on each call rather than cached.
    /// </summary>
    public ArrayList GetItemListByUnlockLevel(int unlockLevel)
    {
        if (!DefinitionsLoaded) LoadDefinitions();
        Dictionary<string, string> itemAttrMap = new Dictionary<string, string>();
        itemAttrMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
        ArrayList list = filterByAttributeMap(itemAttrMap);
        return list;
    }
	
}
