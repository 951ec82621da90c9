/*
 * Streams the local view of a Photon match once this client has joined a room. A coroutine sends a
 * snapshot through RequestManager about twenty times a second: both sides' summoned units, the
 * enemy profile's MP data and the elapsed timer seconds. SyncSingleUnit sends one unit at once
 * with ForceSync set. Incoming hero-move events place the enemy hero at the converted position,
 * and LateUpdate counts down the enemy profile's cooldown timers by frame time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

public class DataSyncManager : MonoBehaviour {
	private GameDataDTO gameDataDTO;
	private GameTimer timer;
	private UnitManager unitManager;
	private EnvManager envManager;
	
	private Vector3 enemyHeroPosition;
	
	public DataSyncManager() {
	}
  	
	/// <summary>
	/// Needs UnitManager and EnvManager on the same GameObject, plus a GameObject named Timer
	/// carrying a GameTimer. A missing Timer object or an enemy hero not yet summoned makes Start
	/// throw.
	/// </summary>
	public void Start() {
		unitManager = GetComponent<UnitManager>();
		envManager = GetComponent<EnvManager>();
		timer = GameObject.Find("Timer").GetComponent<GameTimer>();	
		
		//register the move enemy hero event
		Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestHeroMove;
		
		enemyHeroPosition = unitManager.SummonedEnemyHero.transform.position;
		
		StartCoroutine(StartDataSync());
	}
	
	IEnumerator StartDataSync() {
		while(Application.isPlaying) {
			DataSync();
			// Loops while the application plays and the coroutine is alive; outside a joined room
			// each tick returns at once.
			yield return new WaitForSeconds(0.05f);
		}
		
		Debug.Log("+++++  Sync end");
	}
	
	void InterpolateHeroPosition(Hero hero, Vector3 targetPosition) {
		Vector3 oriPos = hero.transform.position;		
		if (Mathf.Abs(oriPos.x - targetPosition.x) > 0.072f && hero.Fsm.ActiveStateName == "Move") {			
			float signDir = oriPos.x > targetPosition.x ? -1 : 1;
			oriPos.x += hero.MoveSpeed * 0.006f * signDir * Mathf.Clamp(Mathf.Abs(oriPos.x - targetPosition.x)/(hero.MoveSpeed*0.006f), 1, 2);
			hero.transform.position = oriPos;
		}
		else {
			hero.transform.position = targetPosition;
		}
	}
	public void LateUpdate() {
		for (int i = 0; i < Manager.UserProfileManager.EnemyProfile.CoolDownTimer.Count; i++) {
			Manager.UserProfileManager.EnemyProfile.CoolDownTimer[i] -= Time.deltaTime;
		}
	}
	public void DataSync() {	
		if(Manager.PhotonNetworkManager.State != ClientState.Joined ) {
			return;
		}

		// A fresh DTO is built for every send, and units are keyed by their spawn-list keys.
		gameDataDTO = new GameDataDTO();

		Dictionary<string, Character> playerSummonSpawnList = unitManager.UnitCounter.PlayerSpawnList;
		Dictionary<string, Character> enemySummonSpawnList = unitManager.UnitCounter.EnemySpawnList;
		gameDataDTO.PlayerUnitInfo = BatchConvertUnitToUnitInfo(playerSummonSpawnList);
		gameDataDTO.EnemyUnitInfo = BatchConvertUnitToUnitInfo(enemySummonSpawnList);
		
		gameDataDTO.MPData = Manager.UserProfileManager.EnemyProfile.MpData;
		gameDataDTO.TimePassed = timer.GetTimeBaseOnSecond();
		
		Hashtable requestData = new Hashtable();
		
		requestData.Add(ParamKeyDataSync.GameData, gameDataDTO);
		
		Manager.RequestManager.SendRequestDataSync(requestData);
		
	}
	public void SyncSingleUnit(UnitOwner unitOwner, Character character)
	{
		if(Manager.PhotonNetworkManager.State != ClientState.Joined ) {
            return;
		}

		gameDataDTO = new GameDataDTO();

		// Both tables start empty, so the side not being sent goes out as an empty table rather
		// than null.
		gameDataDTO.PlayerUnitInfo = new Hashtable();
		gameDataDTO.EnemyUnitInfo = new Hashtable();
		Dictionary<string, Character> summonSpawnList = new Dictionary<string, Character>();
		if(unitOwner == UnitOwner.Player) {
			summonSpawnList = unitManager.UnitCounter.PlayerSpawnList;
		}
		else {
			summonSpawnList = unitManager.UnitCounter.EnemySpawnList;
		}
		
		Hashtable unitdto = new Hashtable();
		UnitInfo info = ConvertUnitToUnitInfo(character);
		
		// The single unit is keyed by its SummonName.
		unitdto.Add(character.SummonName,info);
		
		if(unitOwner == UnitOwner.Player) {
			gameDataDTO.PlayerUnitInfo = unitdto;
		}
		else {
			gameDataDTO.EnemyUnitInfo = unitdto;
		}

		gameDataDTO.ForceSync = true;
		
		gameDataDTO.MPData = Manager.UserProfileManager.EnemyProfile.MpData;
		gameDataDTO.TimePassed = timer.GetTimeBaseOnSecond();
		
		Hashtable requestData = new Hashtable();
		
		
		requestData.Add(ParamKeyDataSync.GameData, gameDataDTO);
		
		Manager.RequestManager.SendRequestDataSync(requestData);
	}
	
	/// <summary>
	/// Batch convert unit summon list into unit info list
	/// </summary>
	/// <returns>
	/// A Hashtable Unit Name -> UnitInfo
	/// </returns>
	/// <param name='unitDict'>
	/// Unit list.
	/// </param>
	Hashtable BatchConvertUnitToUnitInfo(Dictionary<string, Character> unitDict) {
		Hashtable result = new Hashtable();
		
		foreach(KeyValuePair<string, Character> pair in unitDict) {
			UnitInfo info = ConvertUnitToUnitInfo(pair.Value);
			result.Add(pair.Key, info);
		}
		return result;
	}
	
	UnitInfo ConvertUnitToUnitInfo(Character character) {
		UnitInfo info = new UnitInfo();

		info.Life = character.Hp;
		// Position is read from the parent transform, the same transform that
		// HandleRequestHeroMove moves for the enemy hero; a unit without a parent throws here.
		info.PositionX = character.transform.parent.position.x;
		info.PositionY = character.transform.parent.position.y;
		info.PositionZ = character.transform.parent.position.z;
		info.CurrentAnimationaName = character.LastAnimationName;
		info.CurrentEventName = character.Fsm.ActiveStateName;
		info.MoveDirection = character.MoveDirection;
		return info;
	}
	
	
	public void HandleRequestHeroMove(byte eventCode, Hashtable evData)
	{
		if(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.HeroMove, evData) == false ) {
			
			return;
		}
		
		Hashtable backup = evData;
		
		// Keys are stored as bytes, and a boxed int never equals a boxed byte in a Hashtable, so
		// the casts are required for the lookups to match.
		if(!(evData.Contains ((byte)ParamKeyHeroMove.Position) && evData.Contains((byte)ParamKeyHeroMove.Direction) )) {
			Debug.Log("Require ParamKeyHeroMove not found");
			return;
		}
		
		// backup is the same table as evData, so this removes the entry from the received event
		// data itself.
		backup.Remove (ParamKeyBasic.EventCode);
		
		Character.Direction moveDir = (Character.Direction)(int)evData[(byte)ParamKeyHeroMove.Direction];
		Vector3 moveTo = (Vector3)evData[(byte)ParamKeyHeroMove.Position];
		
		// The sender's position is passed through ConvertPositionToOtherSide and kept in
		// enemyHeroPosition even when no enemy hero is summoned.
		enemyHeroPosition = envManager.ConvertPositionToOtherSide(UnitOwner.Player, moveTo);
		if(unitManager.SummonedEnemyHero != null){
            unitManager.SummonedEnemyHero.transform.parent.position = enemyHeroPosition;
            unitManager.SummonedEnemyHero.MoveDirection = moveDir;
		}
	}
}
