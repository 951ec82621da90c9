/*
 * Builds the match profile one player sends to the other in a PvP game. It holds the chosen hero,
 * the summon list with per-unit levels, the special attacks with their levels, the equipped items,
 * the summon cool-down and six cool-down timers. The immediate constructors fill it in one of two
 * ways: from the selected local user profile, or, when random is true, as a generated opponent
 * whose levels all equal the average of the local player's levels. The parameterless constructor,
 * and immediate set to false, leave every field except appID at its default, so the properties
 * must then be set one by one. SerializePvpFile turns a profile into bytes but keeps only the hero
 * key.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PVPProfile
{
	private string playerName;
	private string playerPic;
	private string heroKey;
	private List<string> selectedSummonArmy;
	private Dictionary<string, int> selectedSummonArmyLevel;
	private List<string> selectedSP;
	private Dictionary<string, int> selectedSPLevel;
	private List<string> selectedItem;
	private MPData mpData;
	private List<float> coolDownTimer;
	private float summonInterval;
	private string appID = "1.0";
	public PVPProfile ()
	{
	}
	
	public PVPProfile(bool immediate):this(immediate, false)
	{
		
	}
	
	public PVPProfile (bool immediate ,bool random)
	{
		appID = "1.0";
		if (!immediate)
			return;
		
		Definition gameSetting = Manager.GameConfig.GetDefinitionByInternalKey("game");
		// Parsed with the invariant culture so that a config value such as "1.5" reads the same on
		// devices whose locale uses a decimal comma.
		summonInterval = float.Parse((string)gameSetting.AttributeMap["summonCoolDownTime"], System.Globalization.CultureInfo.InvariantCulture);
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		if(random)
		{
			string[] hero = new string[3]{"Hero1","Hero2","Hero3"};
			heroKey = hero[UnityEngine.Random.Range(0,3)];
			string yourSelectHero = Manager.UserProfileManager.GetSelectedHero();
			playerName = "Player";
			playerPic = string.Empty;
			selectedSummonArmy = userProfile.SelectedSummonArmy;
			List<int> tempLv = new List<int>();
			
			// Levels are read under the local player's selected hero, not the random heroKey. The
			// hero and PortalA entries must exist, because int.Parse throws on null. Army units
			// with no stored level are skipped.
			tempLv.Add(int.Parse(Manager.UserProfileManager.GetKeyPairConfig(yourSelectHero+"_"+yourSelectHero)));
			tempLv.Add(int.Parse(Manager.UserProfileManager.GetKeyPairConfig(yourSelectHero+"_PortalA")));
			
			foreach(string key in selectedSummonArmy)
			{
				string levelString = Manager.UserProfileManager.GetKeyPairConfig(yourSelectHero+"_"+key);
				if(levelString!=null)
				{
					tempLv.Add(int.Parse(levelString));
				}
			}
			int avgLv = 0;
			foreach(int key in tempLv)
			{
				avgLv += key;
			}
			// Integer division truncates: levels 3, 4 and 4 sum to 11, and 11 / 3 gives 3.
			avgLv /= tempLv.Count;
			// The list is copied before slots 2 to 5 are overwritten, so the user profile's own
			// list is left unchanged. The army must hold at least six entries, or the indexing
			// throws.
			selectedSummonArmy = new List<string>(selectedSummonArmy);
			selectedSummonArmy[2] = "G01";
			selectedSummonArmy[3] = "G02";
			selectedSummonArmy[4] = "G03";
			selectedSummonArmy[5] = "G04";
			
			selectedSummonArmyLevel = new Dictionary<string, int>();
			selectedSummonArmyLevel.Add(heroKey, avgLv);
			selectedSummonArmyLevel.Add("PortalA", avgLv);
			// Slots holding "Lock" get no level. Dictionary.Add throws if a key repeats, including
			// a key equal to heroKey or "PortalA".
			foreach(string key in selectedSummonArmy)
			{
				if(!key.Equals("Lock"))
				{
					selectedSummonArmyLevel.Add(key, avgLv);
				}
			}
			selectedSP = new List<string>();
			List<Definition> spList =  Manager.SpConfig.GetHeroSPList(heroKey);
			
			for(int i=0;i<spList.Count;i++)
			{
				selectedSP.Add(spList[i].Key);
			}
			
			// Range(0,2) on ints returns 0 or 1, so each pass goes on with chance one half and
			// drops one random special attack. All attacks are kept half the time, and the list
			// can end up empty.
			while(selectedSP.Count > 0 && UnityEngine.Random.Range(0,2) > 0)
			{
				selectedSP.RemoveAt(UnityEngine.Random.Range(0,selectedSP.Count));
			}
			
			selectedSPLevel = new Dictionary<string, int>();
			
			foreach(string key in selectedSP)
			{
				selectedSPLevel.Add(key,avgLv);
			}
			
		}else{
			heroKey = Manager.UserProfileManager.GetSelectedHero();
			playerName = Manager.NetworkEventManager.PlayerName;
			playerPic = Manager.NetworkEventManager.PlayerPic;
			selectedSummonArmy = userProfile.SelectedSummonArmy;

			selectedSummonArmyLevel = new Dictionary<string, int>();
			string levelString = Manager.UserProfileManager.GetKeyPairConfig(heroKey+"_"+heroKey);
			selectedSummonArmyLevel.Add(heroKey, int.Parse(levelString));

			// Environment units that have a level under this hero are added first. An army key
			// with the same name that also has a level would then make Add throw.
			List<Definition> envList = Manager.EnvUnitConfig.EnvUnitList.ArrayToList<Definition>();
			for(int i=0;i<envList.Count;i++)
			{
				levelString = Manager.UserProfileManager.GetKeyPairConfig(heroKey+"_"+envList[i].Key);
				if(!string.IsNullOrEmpty(levelString))
				{
					UnityEngine.Debug.Log("envList[i].Key - "+envList[i].Key+" levelString -"+levelString);
					selectedSummonArmyLevel.Add(envList[i].Key, int.Parse(levelString));
				}
			}
			levelString = Manager.UserProfileManager.GetKeyPairConfig(heroKey+"_PortalA");
			selectedSummonArmyLevel.Add("PortalA", int.Parse(levelString));
			// An army unit with no stored level gets -1, unless the environment loop has already
			// added that key.
			foreach(string key in selectedSummonArmy)
			{
				levelString = Manager.UserProfileManager.GetKeyPairConfig(heroKey+"_"+key);
				if(levelString!=null)
				{
					selectedSummonArmyLevel.Add(key, int.Parse(levelString));
				}else if(!selectedSummonArmyLevel.ContainsKey(key))
					selectedSummonArmyLevel.Add(key, -1);
			}
			
			selectedSP= userProfile.SelectedSP;
			selectedSPLevel = new Dictionary<string, int>();
			foreach(string key in selectedSP)
			{
				// Every selected special attack must have an SPLevel entry, or the dictionary
				// indexer throws KeyNotFoundException.
				ObjectLevelDefinition def = userProfile.SPLevel[key];
				selectedSPLevel.Add(key,int.Parse(def.LevelNum));
			}
		}

		coolDownTimer = new List<float>();
		coolDownTimer.Add(0f);
		coolDownTimer.Add(0f);
		coolDownTimer.Add(0f);
		coolDownTimer.Add(0f);
		coolDownTimer.Add(0f);
		coolDownTimer.Add(0f);

		selectedItem = new List<string>();
		// Only positions 4 to 7 of item slot list 1 are taken, and positions past its end are
		// skipped: a list of 6 keys yields the keys at 4 and 5.
		List<string> itemSlot = userProfile.SlotItemKey[1];
		for(int i=0;i<4;i++)
		{
			if(i+4 < itemSlot.Count)
			{
				selectedItem.Add(itemSlot[i+4]);
			}
		}
		
		mpData = new MPData();
	}
	
	public string PlayerName
	{
		get
		{
			return playerName;
		}
		set
		{
			playerName = value;
		}
	}

	public string PlayerPic
	{
		get
		{
			return playerPic;
		}
		set
		{
			playerPic = value;
		}
	}

	public string HeroKey
	{
		get
		{
			return heroKey;
		}
		set
		{
			heroKey = value;
		}
	}

	public List<string> SelectedSummonArmy
	{
		get
		{
			return selectedSummonArmy;
		}
		set
		{
			selectedSummonArmy = value;
		}
	}

	public Dictionary<string, int> SelectedSummonArmyLevel
	{
		get
		{
			return selectedSummonArmyLevel;
		}
		set
		{
			selectedSummonArmyLevel = value;
		}
	}
	
	public List<string> SelectedSP
	{
		get
		{
			return selectedSP;
		}
		set
		{
			selectedSP = value;
		}
	}
	
	public Dictionary<string, int> SelectedSPLevel
	{
		get
		{
			return selectedSPLevel;
		}
		set
		{
			selectedSPLevel = value;
		}
	}

	public MPData MpData
	{
		get
		{
			return mpData;
		}
		set
		{
			mpData = value;
		}
	}

	public List<float> CoolDownTimer
	{
		get
		{
			return coolDownTimer;
		}
		set
		{
			coolDownTimer = value;
		}		
	}

	public float SummonInterval
	{
		get
		{
			return summonInterval;
		}
		set
		{
			summonInterval = value;
		}		
	}

	public List<string> SelectedItem
	{
		get
		{
			return selectedItem;
		}
		set
		{
			selectedItem = value;
		}		
	}
	
	public static Byte[] SerializePvpFile (object pvpProfileObject)
	{
		PVPProfile pvpProfile = (PVPProfile)pvpProfileObject;
		System.IO.MemoryStream stream = new System.IO.MemoryStream ();
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
		// Only HeroKey is written, as a length-prefixed string. The cast throws for any object
		// that is not a PVPProfile.
		writer.Write(pvpProfile.HeroKey);
		return stream.ToArray();
	}
}
