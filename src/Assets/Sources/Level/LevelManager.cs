/*
 * Runs one match from setup to end. Awake reads the selected profile's game mode: PVE applies the
 * level's preset time limit and loads the win and lose voice clips, while PVP and FakePVP set a
 * 180-second limit and start a 3-second wait before play. Results reach ProcessGameEnd from the
 * unit manager's win/lose event, from time-ups polled in Update, from a peer's game-end request or
 * from a disconnect. ProcessGameEnd records the first non-Normal result and broadcasts it to both
 * sides, then WaitForSecondsGameEnd plays a voice clip, stops the timer and signals the PlayMaker
 * game-core FSM. In PVP the host decides the result and sends the mirrored outcome and award
 * points to the other client over Photon custom events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

public class LevelManager : MonoBehaviour {
	private const string GAME_END_EVENT_NAME = "GameCore/GAME_END";
	private const string EVENT_NAME_FINISHED = "FINISHED";
	/// <summary>
	/// Stays 0 unless the PVE level definition has a timeLimit preset, and Update ends a PVE game
	/// on time-up only when it is positive.
	/// </summary>
	private float presetTimeLimit;
	public PlayerWinLose playerWinLose;
	public PlayerWinLose PlayerWinLose{
		get {
			return playerWinLose;
		}
		set{playerWinLose = value;}
	}
	private string statusMsg = string.Empty; 	//for display purpose
	private MPGenerator mpGenerator;
	private PlayMakerFSM gameCoreFsm;
	private DropItemsManager dropItemsManager;
	private GameTimer gameTimer;
	private AudioClip winVO;
	private AudioClip loseVO;
	/// <summary>
	/// Ticket of the retry popup, which ShowDisconnectPopup hides before it shows the disconnect
	/// message.
	/// </summary>
	private int retryPopupTicket;
	public int RetryPopupTicket{
		get{return retryPopupTicket;}
		set{retryPopupTicket = value;}
	}
	/// <summary>
	/// Pause flag flipped by PauseInGame, and copied to mpGenerator.TriggerTimer when the game
	/// ends.
	/// </summary>
	private bool trigger;
	private bool tutorialMode;
	private GamePlayMode currentGameMode;
	public UnitManager unitManager;

	/// <summary>
	/// True in PVP and FakePVP from Awake until the start handshake (PVP) or the 3-second wait
	/// (FakePVP) clears it, while PVE sets it false at once.
	/// </summary>
	private bool pendingStartGame;
	public bool PendingStartGame{
		get { return pendingStartGame;}
	}
	
	/// <summary>
	/// Static so other code can read it, and the PVP modes overwrite the dungeon stage level with
	/// 1.
	/// </summary>
	public static int CurrentLevel { get; private set; }
	private int PVP_TIME_LIMIT = 180;
	
	private int pvpAwardPoint;
	public int PvpAwardPoint{
		get{return pvpAwardPoint;}
		set{pvpAwardPoint = value;}
	}
	/// <summary>
	/// While this is set, a non-host ProcessGameEnd keeps the received pvpAwardPoint rather than
	/// replacing it with its own calculation.
	/// </summary>
	private bool  pvpPointReceived; //flag indicate received points from server
			
	/// <summary>
	/// Delay before the end-of-game audio, applied only in PVE; the PVP modes set it to 0, and a
	/// non-Win result in ProcessGameEnd lowers it to 1.5.
	/// </summary>
	public float endGameWaitTime = 3f;
	/// <summary>
	/// Time scale saved at pause, so that unpausing restores it rather than assuming 1.
	/// </summary>
	private float pauseTimeScale = 1f;
	public void Awake(){
		tutorialMode = Manager.UserProfileManager.ActiveTutorial;
		currentGameMode = Manager.UserProfileManager.GetSelectedProfile().GameMode;
		
		UserProfileManager upManager = Manager.UserProfileManager;
		UserProfile userProfile = upManager.GetSelectedProfile();
		
		gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
		mpGenerator =GetComponent<MPGenerator>();
		gameCoreFsm = GetComponent<PlayMakerFSM>();
		dropItemsManager = GetComponent<DropItemsManager>();
		Debug.Log("LevelMange Awake " + userProfile.CurrentDungeon + ":" + userProfile.CurrentStage);
		// Computed for every mode first, then replaced with 1 for PVP and FakePVP.
		CurrentLevel = Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon,userProfile.CurrentStage);
		switch(currentGameMode){
		case GamePlayMode.PVE:
			LevelDefinition levelDef = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
			// Without this key the timer keeps its current limit and presetTimeLimit stays 0; a
			// value that is not numeric makes float.Parse throw.
			if(levelDef.PresetSetting.ContainsKey("timeLimit"))
			{
			
				gameTimer.TimeLimit = float.Parse(levelDef.PresetSetting["timeLimit"]);
				presetTimeLimit = gameTimer.TimeLimit;
			}
			pendingStartGame = false;
			
			if(tutorialMode == false){
				Debug.Log("****** [PVE] "+ userProfile.CurrentDungeon + "-" +userProfile.CurrentStage + " A Start of stage ");
				Muneris.LogEventParams("[PVE] "+ userProfile.CurrentDungeon + "-" +userProfile.CurrentStage + " A Start of stage ", "Hero", Manager.UserProfileManager.GetSelectedHero());
			}else{
				Debug.Log("[PVE] Start Tutorial");
				Muneris.LogEvent("[PVE] Start Tutorial");
			}
			
			string heroSpec = Manager.UserProfileManager.GetSelectedProfile().IngameHeroKey;
			Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroSpec);
			string victoryResource = null;
			if(heroDef != null && heroDef.AttributeMap.ContainsKey("VictoryVOCount")){
				int count = int.Parse((string)heroDef.AttributeMap["VictoryVOCount"]);
				// Picks one of count victory clips at random; Random.Range(int,int) excludes the
				// maximum, so with count 3 the path ends in Win00, Win01 or Win02.
				victoryResource = "Sound/VO/Victory/" + heroDef.Key + "/Win" + UnityEngine.Random.Range(0,count).ToString("00");
				winVO = (AudioClip)Resources.Load(victoryResource);
			}
			// The lose clip is loaded whether or not a hero definition was found.
			victoryResource = "Sound/VO/Victory/Lose";
			loseVO = (AudioClip)Resources.Load(victoryResource);
			break;
		case GamePlayMode.PVP:
			Manager.M2Wrapper.CompleteAction("1stPVP");
			pendingStartGame = true;
			CurrentLevel = 1;
			// Only real PVP subscribes to network events, and these handlers drive the start
			// handshake, the game-end result and retry requests.
			Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
			Manager.PhotonNetworkManager.CustomEventHandler += HandleStartGameReady;
			Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseGameReady;
			Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestGameEnd;
			Manager.PhotonNetworkManager.CustomEventHandler += HandleRetryRequest;
			endGameWaitTime = 0f;
			gameTimer.TimeLimit = PVP_TIME_LIMIT;
			Muneris.LogEventParams("[PVP] Start of PVP", "Hero", Manager.UserProfileManager.GetSelectedHero());
			StopCoroutine("WaitForSecondsStartGame");		//for retry
			StartCoroutine("WaitForSecondsStartGame");
			break;
		case GamePlayMode.FakePVP:
			Manager.M2Wrapper.CompleteAction("1stPVP");
			pendingStartGame = true;
			CurrentLevel = 1;
			endGameWaitTime = 0f;
			gameTimer.TimeLimit = PVP_TIME_LIMIT;
			Muneris.LogEventParams("[PVP] Start of PVP", "Hero", Manager.UserProfileManager.GetSelectedHero());
			StopCoroutine("WaitForSecondsStartGame");		//for retry
			StartCoroutine("WaitForSecondsStartGame");
			break;
		}
		
		
		
	}
	
	/// <summary>
	/// After 3 seconds, PVP sends a StartGameReady request, and HandleStartGameReady or
	/// HandleResponseGameReady then clears pendingStartGame; FakePVP has no peer, so it clears the
	/// flag itself.
	/// </summary>
	private IEnumerator WaitForSecondsStartGame(){
		yield return new WaitForSeconds(3f); 
		switch(currentGameMode){
		case GamePlayMode.PVP:
			Manager.RequestManager.SendStartGameReady(new Hashtable());
			break;
		case GamePlayMode.FakePVP:
			pendingStartGame = false;
			break;
		}
	}
	
	/// <summary>
	/// Resets the Photon manager's custom event handlers on disable when the manager exists, while
	/// the EventHandler subscription is removed separately in OnDestroy.
	/// </summary>
	public void OnDisable(){
		if(Manager.PhotonNetworkManager != null){
			Manager.PhotonNetworkManager.ResetCustomEventHandler();
		}
	}

	// Use this for initialization
	public void Start () {
		if(unitManager == null){
			unitManager =GetComponent<UnitManager>();
		}
		unitManager.winLoseHandler += CheckWinLose;	//Subscribe winlose event
	}
	
	/// <summary>
	/// Asks the unit manager for the current result, and any other sender yields Normal. A result
	/// that differs from the recorded one and is not Normal ends the game; in PVP only the host
	/// saves its record and sends the mirrored result to the other client.
	/// </summary>
	public void CheckWinLose(System.Object sender){
		PlayerWinLose result = PlayerWinLose.Normal;
		if(sender is UnitManager){
			UnitManager unitManager = (UnitManager) sender;
			result = unitManager.CheckWinLose();
		}
		
		
		if(playerWinLose != result){
			if(result!= PlayerWinLose.Normal){
				ProcessGameEnd(result);
				if(currentGameMode == GamePlayMode.PVP  && Manager.PhotonNetworkManager.IsHost()){
					Manager.UserProfileManager.SavePVPRecord(result);
					SendGameEndRequest();
				}
			}
		}
		
	}
	
	/// <summary>
	/// Only the first non-Normal result is stored. A Draw forces the timer to its limit, and any
	/// other non-Win result shortens the PVE end delay to 1.5 seconds. Broadcasts and the end
	/// coroutine still run on later calls, and they use the passed result rather than the stored
	/// one. In PVE the enemy gets Win for any non-Win result, while the other modes mirror Win and
	/// Lose and give Draw otherwise.
	/// </summary>
	public void ProcessGameEnd(PlayerWinLose playerWinLose){
		if(this.playerWinLose == PlayerWinLose.Normal){
			this.playerWinLose = playerWinLose;	
			if(this.playerWinLose == PlayerWinLose.Draw){
				gameTimer.EllapsedTime = gameTimer.TimeLimit;
			}else if(this.playerWinLose != PlayerWinLose.Win){
				endGameWaitTime = 1.5f;
			}
		}			
		

		if(currentGameMode == GamePlayMode.PVE)
		{
			unitManager.BroadcastWinLoseEvent(UnitOwner.Player,playerWinLose);
			unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy,(playerWinLose==PlayerWinLose.Win)?PlayerWinLose.Lose:PlayerWinLose.Win);
			unitManager.StopWaveResolver();
		}else{
			unitManager.BroadcastWinLoseEvent(UnitOwner.Player,playerWinLose);
			if(playerWinLose == PlayerWinLose.Win){
				unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy,PlayerWinLose.Lose);
			}else if(playerWinLose == PlayerWinLose.Lose){
				unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy,PlayerWinLose.Win);
			}else{
				unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy,PlayerWinLose.Draw);
			}
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP){
				// The host always takes its own calculation, while the other client takes it only
				// until the host's game-end request has supplied the points.
				int pvpAward = unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Player);
				if(Manager.PhotonNetworkManager.IsHost()){
					pvpAwardPoint = pvpAward; 
				}else if(!pvpPointReceived){
					pvpAwardPoint = pvpAward; 
				}
			}
			Debug.Log("local cal " + pvpAwardPoint);
		}
		
		
		
		// Restarting the coroutine keeps a single end sequence running when ProcessGameEnd is
		// called more than once.
		StopCoroutine ("WaitForSecondsGameEnd");
		StartCoroutine ("WaitForSecondsGameEnd");
		
	}
	
	/// <summary>
	/// Waits endGameWaitTime only in PVE, then plays the win clip for Win or the lose clip for any
	/// other result, and finishes the units. It waits the clip length (1 second if there is no
	/// clip), stops the timer and sends the game-end FSM event, which tutorial mode skips.
	/// </summary>
	private IEnumerator WaitForSecondsGameEnd(){
		
		if(currentGameMode == GamePlayMode.PVE)
		{
			yield return new WaitForSeconds (endGameWaitTime);
		}
		//play victory/lose sound
		float waitTime = 1f;
		if (playerWinLose == PlayerWinLose.Win) {
			if(winVO != null){
				waitTime = winVO.length;
				Manager.Audio.Play(winVO);
			}
		} else {
			if(loseVO != null){
				waitTime = loseVO.length;
				Manager.Audio.Play(loseVO);
			}
		}
		
		unitManager.GameFinish();
		yield return new WaitForSeconds (waitTime);
		
		mpGenerator.TriggerTimer = trigger;
		gameTimer.StopTimer();
				
		if(gameCoreFsm != null && !tutorialMode){
			gameCoreFsm.SendEvent(GAME_END_EVENT_NAME);
		}
	}
	
	/// <summary>
	/// Builds the result from the other client's point of view: our Win is sent as Lose, Lose as
	/// Win and anything else as Draw, along with the award computed for the Enemy side.
	/// </summary>
	public void SendGameEndRequest(){
		
		Hashtable hashtable = new Hashtable();
		if(playerWinLose == PlayerWinLose.Win){
			hashtable.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Lose);
		}else if(playerWinLose == PlayerWinLose.Lose){
			hashtable.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Win);
		}else{
			hashtable.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Draw);
		}
		
		hashtable.Add(ParamKeyGameEnd.PVPAwardPoint, unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Enemy));
		
		Manager.RequestManager.SendRequestGameEnd(hashtable);
	}
	
	/// <summary>
	/// Time-up checks per mode: PVE ends as Lose only with a preset limit, PVP lets only the host
	/// resolve time-up through CheckWinLose, and FakePVP resolves it locally. Every check needs the
	/// result to still be Normal, so it fires once.
	/// </summary>
	public void Update(){
		//Game Timer
		switch(currentGameMode){
		case GamePlayMode.PVE:
			if(presetTimeLimit > 0 && gameTimer.IsTimeUp() && playerWinLose == PlayerWinLose.Normal){
				ProcessGameEnd(PlayerWinLose.Lose);
			}
			
			break;
		case GamePlayMode.PVP:
			if(gameTimer.IsTimeUp() && Manager.PhotonNetworkManager.IsHost() && playerWinLose == PlayerWinLose.Normal)
			{
				unitManager.ProcessTimeUp();
				CheckWinLose(unitManager);
			}
			break;
		case GamePlayMode.FakePVP:
			if(gameTimer.IsTimeUp() && playerWinLose == PlayerWinLose.Normal)
			{
				unitManager.ProcessTimeUp();
				CheckWinLose(unitManager);
			}
			break;
		}
			
			
	}
	public void OnDestroy(){
		Debug.Log("levelManager destroy");
		if(Manager.PhotonNetworkManager != null){
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
		}
	}
	/// <summary>
	/// Draws a button at the top right of the screen that forces a PVE win.
	/// </summary>
	public void OnGUI2(){
		if(currentGameMode == GamePlayMode.PVE){
			if(GUI.Button(new Rect(Screen.width - 100, 80, 100, 40), "Win")){
					ProcessGameEnd(PlayerWinLose.Win);
			}
		}
	}

	public bool isGamePaused(){
		return trigger;
	}

	/// <summary>
	/// Each call flips the flag: pausing stores the current time scale and sets it to 0, and
	/// unpausing restores the stored value.
	/// </summary>
	public void PauseInGame(){
		trigger = !trigger;		
		if(trigger){
			pauseTimeScale = Time.timeScale;
			Time.timeScale = 0;
		}else{
			Time.timeScale = pauseTimeScale;
		}
	}

	/// <summary>
	/// Only Confirm sends the FSM's FINISHED event, and Cancel and Close do nothing.
	/// </summary>
	public void PressQuitMessage(PopupResponse response){
		switch (response)
		{
		case PopupResponse.Confirm:
			gameCoreFsm.SendEvent(EVENT_NAME_FINISHED);
			break;
			
		case PopupResponse.Cancel:
			break;
			
		case PopupResponse.Close:
			break;
	    }
	}
	
	/// <summary>
	/// Receiving side of the handshake: it accepts only StartGameReady requests, clears
	/// pendingStartGame and replies so the sender can start too.
	/// </summary>
	public void HandleStartGameReady(byte eventCode, Hashtable evData){
		if(!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.StartGameReady, evData)){
			return;
		}
		
		Debug.Log("receive Start game");
		pendingStartGame = false;
		Manager.ResponseManager.SendResponseGameReady(new Hashtable());
	}
	
	/// <summary>
	/// Sending side of the handshake: the reply to its own StartGameReady request clears
	/// pendingStartGame.
	/// </summary>
	public void HandleResponseGameReady(byte eventCode, Hashtable evData){
		if(!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGameReady, evData)){
			return;
		}
		
		Debug.Log("receive repsonse Start game");
		pendingStartGame = false;
	}
	
	
	/// <summary>
	/// Non-host path for PVP results, in which both keys must be present. The points are flagged as
	/// received so that ProcessGameEnd keeps them, and the result, already mirrored to this
	/// client's view, is saved as its record.
	/// </summary>
	public void HandleRequestGameEnd(byte eventCode, Hashtable evData){
		if(!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.GameEnd, evData)){
			return;
		}
		if(!evData.Contains((byte)ParamKeyGameEnd.PlayerWinLose) ||
			!evData.Contains((byte)ParamKeyGameEnd.PVPAwardPoint)){
			Debug.Log("Require key not found");
			return;
		}
		// Both values are unboxed as int, so the payload must carry plain ints for the result and
		// the points.
		PlayerWinLose playerWinLose = (PlayerWinLose)((int)evData[(byte)ParamKeyGameEnd.PlayerWinLose]);
		pvpAwardPoint = (int)evData[(byte)ParamKeyGameEnd.PVPAwardPoint];
		pvpPointReceived = true;
		Debug.Log("recevice " + pvpAwardPoint);
		ProcessGameEnd(playerWinLose);
		Manager.UserProfileManager.SavePVPRecord(playerWinLose);
	}
	
	public void HandleRetryRequest(byte eventCode, Hashtable evData){
		if(!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.Retry, evData)){
			return;
		}
		if(!evData.ContainsKey((byte)ParamKeyRetry.Retry)){
			Debug.Log("ParamKeyRetry.Retry not found");
			return;
		}
		bool retry = (bool) evData[(byte)ParamKeyRetry.Retry];
		// Hands the peer's retry choice to the FSM through its receiveRetryRequest variable.
		gameCoreFsm.FsmVariables.GetFsmBool("receiveRetryRequest").Value = retry;
	}
	
	/// <summary>
	/// When the client state is already Disconnected, the local player is treated as the one who
	/// dropped whatever the event; otherwise only Disconnected and PlayerDisconnected events are
	/// handled. The data is cast to int for logging, so it must be a boxed int.
	/// </summary>
	public void HandleNetworkEvent(PhotonNetworkEvent e, object data){
		Debug.Log("****** " + this.name + " : " + e + " " + Manager.PhotonNetworkManager.State);
			if(Manager.PhotonNetworkManager.State == ClientState.Disconnected){
				Debug.Log("player disconnect " + ((int)data));
				PlayerDisconnnected(DisconnectState.Player);
			}else{
				Debug.Log("player disconnect " + ((int)data));
				switch(e){
				case PhotonNetworkEvent.Disconnected:
					PlayerDisconnnected(DisconnectState.Player);
					break;
					
					case PhotonNetworkEvent.PlayerDisconnected:
					PlayerDisconnnected(DisconnectState.Opponent);
					break;
				}
			}
	}
		
	/// <summary>
	/// Ends an unfinished game as a Draw, tells the FSM who dropped through playerDisconnect, and
	/// unsubscribes so that later network events do not repeat this.
	/// </summary>
	private void PlayerDisconnnected(DisconnectState disconnectPlayer){
		if(playerWinLose == PlayerWinLose.Normal){
			ProcessGameEnd(PlayerWinLose.Draw);
		}
		
		gameCoreFsm.FsmVariables.GetFsmInt("playerDisconnect").Value = (int)disconnectPlayer;
		
		Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
	}
	
	/// <summary>
	/// A value of 1 selects the local-player message and any other value selects the opponent
	/// message, after any open retry popup has been hidden.
	/// </summary>
	public void ShowDisconnectPopup(int disconnectedPlayer){
		Localization localization = Localization.instance;
		Manager.PopupManager.HidePopup(retryPopupTicket);
		Hashtable extraInfo = new Hashtable ();
		extraInfo.Add ("Title", " ");
		if(disconnectedPlayer == 1){
			extraInfo.Add ("Message", localization.Get("txt_PlayerDisconnectInGame"));
		}else{
			extraInfo.Add ("Message", localization.Get("txt_OpponentDisconnectInGame"));
		}
		
		extraInfo.Add ("OKButtonLabel", " ");
		extraInfo.Add ("CloseButtonVisible", "False");
		extraInfo.Add ("CancelButtonVisible", "False");
		extraInfo.Add ("PopupIcon", "icon_caution");
		string ticket = ((int)PopupType.Massage).ToString();
		Definition definition = new Definition (ticket);
		definition.AttributeMap = extraInfo;
		Manager.PopupManager.ShowPopup(PressQuitMessage, definition);
		Muneris.LogEvent("[PVP] Disconnect in Game");
	}
}
