/*
 * Serializable snapshot sent to sync game state: a force-sync flag, elapsed time, the mana state,
 * and two Hashtables of per-unit data for the player's and the enemy's side.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class GameDataDTO {
	
	private bool forceSync; 
	private Hashtable playerUnitInfo;
	private Hashtable enemyUnitInfo;
	private float timePassed;
	private MPData mpData;
	
	public bool ForceSync{
		get{return forceSync;}
		set{forceSync = value;}
	}
	public float TimePassed{
		get{return timePassed;}
		set{timePassed = value;}
	}	
	/// <summary>
	/// MPData is a struct, so this getter returns a copy; to change one value, read it, edit the
	/// copy, then assign it back.
	/// </summary>
	public MPData MPData{
		get{return mpData;}
		set{mpData = value;}
	}
	
	public Hashtable EnemyUnitInfo{
		get{return enemyUnitInfo;}
		set{enemyUnitInfo = value;}
	}
	
	public Hashtable PlayerUnitInfo{
		get{return playerUnitInfo;}
		set{playerUnitInfo = value;}
	}
}
