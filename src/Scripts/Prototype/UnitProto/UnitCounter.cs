/*
 * Keeps battle bookkeeping: live units per side keyed by summon name, per-key counts of the
 * player's live summons checked against restriction caps, kill lists and running summon totals.
 * AddSummonCounter and ReduceSummonCounter run on spawn and death, IsValidSpwan gates player
 * summons, and CalculatePVPAward turns the kill lists into a score.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitCounter
{
	private string[] summonHeroKey;
	//For Restrict
	private Dictionary<string, int> restrictSummonDict;
	
	private Dictionary<string, int> playerSummonDict;
	private Dictionary<string, Character> playerSpawnList;
	private Dictionary<string, Character> enemySpawnList;
	/// <summary>
	/// Holds dead enemy units, credited as the player's kills; enemyKillList holds dead player
	/// units.
	/// </summary>
	private Dictionary<string, Character> playerKillList;
	private Dictionary<string, Character> enemyKillList;	
	
	/// <summary>
	/// Counts every summon ever added and is not decremented here, unlike the per-key counts.
	/// </summary>
	private int playerSummonCount;
	private int enemySummonCount;
	
	public Dictionary<string, Character> EnemyKillList 
	{
		get{ return enemyKillList; }
		set{ enemyKillList = value; }
	}
	
	public Dictionary<string, Character> PlayerKillList 
	{
		get{ return playerKillList; }
		set{ playerKillList = value; }
	}
		
	/*summonCount*/
	public int EnemySummonCount
	{
		get{ return enemySummonCount; }
		set{ enemySummonCount = value; }
	}	
	
	public int PlayerSummonCount
	{
		get{ return playerSummonCount; }
		set{ playerSummonCount = value; }		
	}
	
	public string[] SummonHeroKey
	{
		get{ return summonHeroKey; }
		set{ summonHeroKey = value; }
	}
		
	public Dictionary<string, Character> EnemySpawnList
	{
		get{ return enemySpawnList; }
		set{ enemySpawnList = value; }
	}
	
	public Dictionary<string, Character> PlayerSpawnList
	{
		get{ return playerSpawnList; }
		set{ playerSpawnList = value; }
	}
	
	public Dictionary<string, int> PlayerSummonDict
	{
		get{ return playerSummonDict; }
		set{ playerSummonDict = value; }
	}
	
	public Dictionary<string, int> RestictSummonDict
	{
		get{ return restrictSummonDict; }
		set{ restrictSummonDict = value; }
	}
	
	public UnitCounter()
	{
		restrictSummonDict = new Dictionary<string, int>();
		playerSummonDict = new Dictionary<string, int>();
		playerSpawnList = new Dictionary<string, Character>();
		enemySpawnList = new Dictionary<string, Character>();	
		playerKillList = new Dictionary<string, Character>();
		enemyKillList = new Dictionary<string, Character>();	
		
		playerSummonCount = 0;
		enemySummonCount = 0;
	}
	
	public UnitCounter(string[] summonHeroKey)
	{
		restrictSummonDict = new Dictionary<string, int>();
		playerSummonDict = new Dictionary<string, int>();
		playerSpawnList = new Dictionary<string, Character>();
		enemySpawnList = new Dictionary<string, Character>();	
		playerKillList = new Dictionary<string, Character>();
		enemyKillList = new Dictionary<string, Character>();	
		
		playerSummonCount = 0;
		enemySummonCount = 0;
		
		this.summonHeroKey = summonHeroKey;
		SetupRestrictSummonDict();
	}
	
	/// <summary>
	/// Caps each hero key and three fixed keys at one live unit; a key appearing twice makes Add
	/// throw.
	/// </summary>
	private void SetupRestrictSummonDict()
	{
      	foreach (string key in summonHeroKey)
		{
			restrictSummonDict.Add(key,1);
		}
		restrictSummonDict.Add("G07",1);
		restrictSummonDict.Add("G08",1);
		restrictSummonDict.Add("G09",1);
	}
	
	/// <summary>
	/// Keys without a cap, or with no live summon, are valid. With cap 1 and one live unit, 1 &lt;=
	/// 1 refuses the key until that unit dies.
	/// </summary>
	public bool IsValidSpwan(string summonKey)
	{
		bool isValid = true;
		if(restrictSummonDict.ContainsKey(summonKey) && playerSummonDict.ContainsKey(summonKey))
		{
			if(restrictSummonDict[summonKey] <= playerSummonDict[summonKey])
			{
				isValid = false;
			}
		}
		return isValid;
	}
	
	/// <summary>
	/// SummonName must be unique on its side, since Dictionary.Add throws on a repeat; enemy spawns
	/// are not counted per key.
	/// </summary>
	public bool AddSummonCounter(Character character)
	{
		if(character.UnitOwner == UnitOwner.Player)
		{
			playerSpawnList.Add(character.SummonName,character);
			if(playerSummonDict.ContainsKey(character.SummonKey))
			{
				playerSummonDict[character.SummonKey] = playerSummonDict[character.SummonKey] + 1;
			}
			else
			{
				playerSummonDict.Add(character.SummonKey,1);
			}
			++playerSummonCount;				
		}
		else
		{
			enemySpawnList.Add(character.SummonName,character);
			++enemySummonCount;			
		}
		return true;
	}
	
	/// <summary>
	/// A dead player unit goes into enemyKillList and a dead enemy into playerKillList. The per-key
	/// count drops, and its entry is removed at zero, which lets IsValidSpwan allow that key again.
	/// </summary>
	public bool ReduceSummonCounter(Character character)
	{
		if(character.UnitOwner == UnitOwner.Player)
		{
			enemyKillList.Add(character.SummonName,character);
			if(playerSpawnList.ContainsKey(character.SummonName))
			{
				playerSpawnList.Remove(character.SummonName);
				if(playerSummonDict.ContainsKey(character.SummonKey))
				{
				playerSummonDict[character.SummonKey] = playerSummonDict[character.SummonKey] - 1;
					if(playerSummonDict[character.SummonKey] == 0)
					{
						playerSummonDict.Remove(character.SummonKey);
					}
				}
				else
				{
					Assertion.Assert(false,"Dead Unit " + character.SummonName + " cant find in Summon Dict");
				}
			}
		}
		else
		{
			playerKillList.Add(character.SummonName,character);
			if (enemySpawnList.ContainsKey(character.SummonName))
			{
				enemySpawnList.Remove(character.SummonName);
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns the asking side's lead in kills, never below zero: 7 player kills against 4 gives
	/// the player 3 and the enemy 0.
	/// </summary>
	public int CalculatePVPAward(UnitOwner unitOwner)
	{
		List<int> list = new List<int>();
		int playerCount = 0;
		int enemyCount = 0;
		
		foreach(KeyValuePair<string,Character> entry in playerKillList)
		{
			playerCount++;
		}
		list.Add (playerCount);
		
		enemyCount = 0;
		foreach(KeyValuePair<string,Character> entry in enemyKillList)
		{
			enemyCount++;
		}
		list.Add (enemyCount);
		
		if(unitOwner == UnitOwner.Player)
			return Mathf.Max(0, (list[0] - list[1]));
		else
			return Mathf.Max(0, (list[1] - list[0]));
		
	}
		
}
