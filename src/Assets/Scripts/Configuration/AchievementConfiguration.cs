/*
 * Loads achievement definitions from the assigned XML asset during Awake and keeps those whose
 * type attribute is map as CompleteMapList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementConfiguration : Configuration 
{
	private const string KEY_ACH_TYPE = "type";
	private const string KEY_ACH_TYPE_MAP = "map";

	public const string KEY_ACH_DUNGEON = "dungeon"; 
	public const string KEY_ACH_STAGE = "stage"; 

	public TextAsset achDefinitionXmlName;

	private ArrayList completeMapList;

	public ArrayList CompleteMapList 
	{ 
		get{ return completeMapList; }
	}

	private void Awake()
	{
		configType = ConfigType.Achievement;
		LoadDefinitions ();
	}
	
	public void LoadDefinitions()
	{
		DefinitionXMLName = achDefinitionXmlName;
		
		ParseDefinitions();

		Dictionary<string, string> filter = new Dictionary<string, string> ();
		filter.Add (KEY_ACH_TYPE, KEY_ACH_TYPE_MAP);

		completeMapList = filterByAttributeMap (filter);
		
		// Set only after filtering, so anything checking DefinitionsLoaded finds CompleteMapList
		// already filled.
		DefinitionsLoaded = true;
	}
}
