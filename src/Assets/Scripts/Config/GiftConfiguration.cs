/*
 * Loads gift definitions from the assigned XML asset, keeps those whose Type attribute is "Daily"
 * and orders them by their integer Day attribute, ascending; DailyRewardGift loads on demand.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;

public class GiftConfiguration : Configuration {

	private List<Definition> definitions = null;
	
	private enum GiftType{
		Daily
	}

    public const string KEY_GIFT_TYPE = "Type";
    public const string KEY_COOKIES = "Cookies";
	public const string KEY_GEMS = "Gems";
	public const string KEY_ITEM_GIFT = "ItemGift";
    public const string KEY_GIFT_ICON = "Icon";
	
	public TextAsset giftDefinitionXMLName = null;
	
	private ArrayList dailyRewardGift;
	
	public ArrayList DailyRewardGift
	{
		get{
            if (!DefinitionsLoaded)
            {
				LoadDefinitions();
			}
			return dailyRewardGift;
		}
	}
	
	// Use this for initialization
	private void Awake () {
		configType = ConfigType.Gift;
        LoadDefinitions();
	}     
	
	public void LoadDefinitions()
	{
		DefinitionXMLName = giftDefinitionXMLName;
        ParseDefinitions();
		Dictionary<string, string> attrMap = new Dictionary<string, string>();
		attrMap.Add(KEY_GIFT_TYPE, Enum.GetName(typeof(GiftType), GiftType.Daily));
		dailyRewardGift = filterByAttributeMap(attrMap);		
		
		Dictionary<Definition, int> sortList = new Dictionary<Definition, int>();
		for (int i = 0; i < dailyRewardGift.Count; i++) {
			Definition def = (Definition)dailyRewardGift[i];
			// Every daily gift needs a Day attribute, since int.Parse throws on a missing or
			// non-numeric value; the same definition listed twice would make Dictionary.Add throw.
			sortList.Add(def,int.Parse(((string)def.AttributeMap["Day"])) );
		}
		// Days 3, 1, 2 come out as 1, 2, 3, and the ordered keys then replace the filtered list.
		IOrderedEnumerable<Definition> result = sortList.Keys.OrderBy(key => sortList[key]);
		dailyRewardGift.Clear();
		dailyRewardGift = new ArrayList(result.ToList());
		DefinitionsLoaded = true;
	}
	    
}
