using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The client side of DataSyncManager: the host decides, and its snapshots set the client's units and MP.
public class DataSyncManagerClient : MonoBehaviour {
	private UnitManager unitManager;
	private EnvManager envManager;
	private MPGenerator mpGenerator;
	
	public void Start() {
		unitManager = GetComponent<UnitManager>();
		envManager = GetComponent<EnvManager>();
		mpGenerator = GetComponent<MPGenerator>();
		
		Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestDataSync;
	}
	
	public void HandleRequestDataSync(byte eventCode, Hashtable evData) {
		if(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.DataSync, evData) == false) {
			return;
		}
		
		GameDataDTO gameDataDTO = evData[(int)ParamKeyDataSync.GameData] as GameDataDTO;
		if(gameDataDTO == null) {
			Debug.Log("Require ParamKeyDataSync not found");
			return;
		}
		
		//the host's own units are the enemy here, and its enemy units are ours
		ApplyUnitInfo(gameDataDTO.PlayerUnitInfo, unitManager.UnitCounter.EnemySpawnList);
		ApplyUnitInfo(gameDataDTO.EnemyUnitInfo, unitManager.UnitCounter.PlayerSpawnList);
		
		//the host keeps this side's MP as its enemy's
		mpGenerator.SyncMPInfo(gameDataDTO.MPData);
	}
	
	void ApplyUnitInfo(Hashtable unitInfoList, Dictionary<string, Character> spawnList) {
		if(unitInfoList == null) {
			return;
		}
		
		foreach(DictionaryEntry entry in unitInfoList) {
			Character character;
			if(!spawnList.TryGetValue((string)entry.Key, out character) || character == null) {
				continue;
			}
			
			UnitInfo info = (UnitInfo)entry.Value;
			
			//our hero moves here and tells the host where it is
			if(character != unitManager.SummonedHero || character.SyncPosition) {
				Vector3 hostPosition = new Vector3(info.PositionX, info.PositionY, info.PositionZ);
				character.transform.parent.position = envManager.ConvertPositionToOtherSide(UnitOwner.Player, hostPosition);
				character.MoveDirection = character.FlipDirection(info.MoveDirection);
			}
			
			character.Hp = info.Life;
			if(character.IsDead) {
				character.SendDeathEvent();
			}
		}
	}
}
