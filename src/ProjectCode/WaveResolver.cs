/*
 * Drives enemy wave spawning in PVE play. Start loads the stage's wave list and takes its first
 * wave, then each frame CheckWaveSpawn spawns the wave's armies one by one. When a wave runs out
 * of armies, the code moves on to the next wave or sets the finish flag. A wave with a nonzero
 * CriticalWave holds spawning until UnitDead sees two or fewer enemies left; it then raises the
 * event and releases the hold two seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WaveResolver : MonoBehaviour {

	public event CriticalWaveEvent criticalWaveHandler;

	bool isFinishWave;
	public bool IsFinishWave {
		set {isFinishWave = value;}
		get {return isFinishWave;}
	}

	const float SPAWN_TIME_UNIT = 1f;

	UnitManager unitManager;
	LevelConfiguration levelConfig;
	GameTimer wavetimer;

	int currentLevel;
	float lastWaveTime;
	float lastSpawnTime;

	LevelDefinition levelDefinition;
	WaveDefinition nextWave;

	bool pendingSpwan = false;

	public void Start ()
	{
		unitManager  = GetComponent<UnitManager>();
		wavetimer = GameObject.Find("Timer").GetComponent<GameTimer>();
		levelConfig = Manager.LevelConfig;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		currentLevel = Manager.DungeonConfig.GetStageLevel(profile.CurrentDungeon, profile.CurrentStage);

		if (profile.GameMode == GamePlayMode.PVE) {
			SetupWaveResolver(profile.CurrentDungeon, profile.CurrentStage);
		}
	}

	public void Update () 
	{
		CheckWaveSpawn();
	}

	public void UnitDead( object sender ){
		if (nextWave == null) {
			return;
		}
		// Stopping before starting restarts the two-second wait, so each qualifying death pushes
		// the release back.
		if (!isFinishWave && nextWave.CriticalWave != 0) {
			if (unitManager.UnitCounter.EnemySpawnList.Count <= 2) {
				criticalWaveHandler (nextWave.CriticalWave);
				StopCoroutine ("PendingSpwan");
				StartCoroutine ("PendingSpwan");
			}
		}
	}

	void CheckWaveSpawn (){
		try{
			if (!isFinishWave && nextWave != null) {
				// lastWaveTime is set when the previous wave's last army spawned, and is 0 for the
				// first wave; with an interval of 5 and a wave ending at 30s, spawning resumes
				// after 35s.
				if (wavetimer.GetTimeBaseOnSecond () - lastWaveTime > nextWave.WaveInterval) {
				if(!pendingSpwan){
					// At most one army spawns per frame, and only once more than SPAWN_TIME_UNIT
					// seconds have passed since the last spawn.
					if ( nextWave.HasNextArmy() && wavetimer.GetTimeBaseOnSecond() - lastSpawnTime > SPAWN_TIME_UNIT) {
						Definition def = nextWave.MoveToNextArmy();
						string enemyName = GetSpawnEnemyName(levelDefinition.GetCursor(), nextWave.GetCursor(), def.Key);
						unitManager.UnitSpawn(enemyName, def, unitManager.GetNextSpawnPosition(def, UnitOwner.Enemy), UnitOwner.Enemy, true);
						lastSpawnTime = wavetimer.GetTimeBaseOnSecond();
					}

					if(!nextWave.HasNextArmy()) {
						lastWaveTime = wavetimer.GetTimeBaseOnSecond();
						if(levelDefinition.HasNextWave()) {
							nextWave = levelDefinition.MoveToNextWave();	

							// A critical wave starts on hold until PendingSpwan clears the flag.
							pendingSpwan = nextWave.CriticalWave != 0;
								
							Debug.Log("Last Wave Time : " + lastWaveTime);
							Debug.Log("wave : " + levelDefinition.GetCursor() + ", Army count : " + nextWave.ArmyCount());	
						} 
						else {
							isFinishWave = true;
							Debug.Log("Finish all Wave, Time : " + lastWaveTime);
						}
					}
					}
				}
			}

		}catch(Exception e){
			// Errors are only logged, so that frame is skipped and the next frame tries again.
			Debug.Log(e.Message);
		}
	}

	IEnumerator PendingSpwan(){
		yield return new WaitForSeconds(2f);
		pendingSpwan = false;
	}

	void SetupWaveResolver (int dungeon, int stage)
	{
		lastWaveTime = 0;
		levelDefinition = levelConfig.GetLevel(dungeon, stage);
		// Rewinds the cursor so MoveToNextWave returns the first wave.
		levelDefinition.ResetIterator(); 
		nextWave = levelDefinition.MoveToNextWave();
		Debug.Log("Last Wave Time : " + lastWaveTime);	
	}

	string GetSpawnEnemyName (int waveNo, int count, string unitKey)
	{
		// For example, wave 3, count 12 and key "Orc" give "Wave03_12_Orc".
		string enemyName = "Wave" + waveNo.ToString("00") + "_" + count.ToString("00") + "_" + unitKey;
		return enemyName;
	}

	/// <summary>
	/// Replaces the text stored under a fixed key. It reads levelDefinition and nextWave, which
	/// only the PVE setup assigns.
	/// </summary>
	public void OnGUI2 (){
		string str = wavetimer.FormatTime + "\n";
		str += "Unit Spawn Time : " + lastSpawnTime.ToString(".00");
		str +="\nwave : " + levelDefinition.GetCursor() + ", Army count : " + nextWave.ArmyCount();
		string screenDebugKey = "WaveResolver";
		if( ScreenDebug.screenMessage.ContainsKey(screenDebugKey) ){
			ScreenDebug.screenMessage[screenDebugKey] = str;
		}
		else {
			ScreenDebug.screenMessage.Add(screenDebugKey, str);
		}
	}
}
