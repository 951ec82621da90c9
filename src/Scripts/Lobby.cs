/*
 * Runs the PVP lobby scene. On Start it decides whether to show the matchmaking lobby or the ready
 * page for an already-joined two-player room, and it keeps Photon connected. It also reacts to
 * Photon client states, Photon events and custom request/response events. The
 * lobby-versus-ready-page split lives in showLobby and is applied by ShowLobby, which most
 * handlers call after network state changes. The challenge and random-match buttons set
 * pendingCreateRoom or joinRandomMatch; if the client is not yet in the Photon lobby, the real
 * create or join is issued later from the RoomListUpdate branch of HandleNetworkEvent. The players
 * swap PVP profiles before the host may start, and each side pays PVP points when the start
 * request is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;

using UnityEngine;
using ExitGames.Client.Photon.Lite;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Encryption;

using ExitGames.Client.Photon.LoadBalancing;

using Hashtable = System.Collections.Hashtable;


/// <summary>
/// Lobby use for PVP.
/// </summary>
public class Lobby : MonoBehaviour {
    /// <summary>
    /// Counts CreateRoom calls made from this lobby; incremented in PressChallengeButton and in the
    /// pending-create path of RoomListUpdate.
    /// </summary>
    private int retryCount = 0;

    #region UI
    /// <summary>
    /// The friend list.
    /// </summary>
    [SerializeField]
    private FriendList friendList = null;

    /// <summary>
    /// The ready page.
    /// </summary>
    [SerializeField]
    private ReadyPage readyPage = null;

    /// <summary>
    /// The back button.
    /// </summary>
    [SerializeField]
    private LobbyBackButton backButton = null;
	
	/// <summary>
	/// The start button.
	/// </summary>
	[SerializeField]
	private StartButton startButton = null;
	
	/// <summary>
	/// The challenge button.
	/// </summary>
	[SerializeField]
	private ChallengeButton challengeButton = null;
	
	/// <summary>
	/// The random match button.
	/// </summary>
	[SerializeField]
	private RandomMatchButton randomMatchButton = null;
	
	/// <summary>
	/// The upgrade button.
	/// </summary>
	[SerializeField]
	private LobbyUpgradeButton lobbyUpgradeButton = null;
	
	/// <summary>
	/// The login button.
	/// </summary>
	[SerializeField]
	private LoginFacebookButton facebookLoginButton = null;

    /// <summary>
    /// Panels whose enabled flag follows ShowLobby: enabled in lobby mode, disabled on the ready
    /// page.
    /// </summary>
    [SerializeField]
    private UIPanel[] panel = null;

    /// <summary>
    /// Container for stateMsg, shown for the loading and "no friend online" messages and hidden
    /// otherwise.
    /// </summary>
    [SerializeField]
    private Transform stateMsgObject = null;

    [SerializeField]
    private UILabel stateMsg = null;
	#endregion
	
    /// <summary>
    /// True while the matchmaking lobby is shown and false while the ready page is shown; written
    /// by ShowLobby and read by the network and Facebook handlers to choose which UI to update.
    /// </summary>
    public bool showLobby;
	
	private Localization loc;
    /// <summary>
    /// Set after the first connection-failure popup so repeated FailedToConnect events do not stack
    /// popups; this class never clears it.
    /// </summary>
    private bool showNetworkWarning;

    /// <summary>
    /// Set by the challenge button. While it is true, every RoomListUpdate calls CreateRoom again
    /// and the matchmaking buttons are not restored. Cleared when the room holds two players.
    /// </summary>
    private bool pendingCreateRoom;
    /// <summary>
    /// Set by the random-match button. While it is true, every RoomListUpdate calls JoinRandomRoom
    /// again. Cleared when the room holds two players.
    /// </summary>
    private bool joinRandomMatch;
    /// <summary>
    /// When non-empty, a PlayerDisconnected event returns to the lobby with an alert even if the
    /// lobby is already shown; cleared on full room, failed connection or that disconnect.
    /// </summary>
    private string joiningRoomName;
	
	
	#region Properties
    public FriendList FriendList {
    	get {return this.friendList;}
    	set {this.friendList = value;}
    }
    
    public ReadyPage ReadyPage {
    	get {return this.readyPage;}
    	set {this.readyPage = value;}
    }

    public StartButton StartButton {
    	get {return this.startButton;}
    }

    public bool PendingCreateRoom {
        get { return this.pendingCreateRoom; }
        set { this.pendingCreateRoom = value; }
    }

    public bool JoinRandomMatch {
        get { return this.joinRandomMatch; }
        set { this.joinRandomMatch = value; }
    }

    public string JoiningRoomName {
        get { return this.joiningRoomName; }
        set { this.joiningRoomName = value; }
    }
	#endregion


    #region Init
    /// <summary>
    /// Unity calls this once, after OnEnable has already hooked the network handlers, so events
    /// raised during setup are handled.
    /// </summary>
    public void Start()
    {
        Manager.M2Wrapper.CompleteAction("1stEntersPVP");

        loc = Localization.instance;
		
		// Only PVE is switched to PVP; a FakePVP selection is kept and takes the ready-page branch
		// below.
		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;

        friendList.Lobby = this;
		
		if (challengeButton != null) challengeButton.SetupButton(this);
		if (randomMatchButton != null) randomMatchButton.SetupButton(this);
		
		InitFacebook();
		
		// Init Photon.
		Manager.NetworkEventManager.Lobby = this;

        // Check if PVP.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP
            && (Manager.PhotonNetworkManager.State != ClientState.Joined
                || Manager.PhotonNetworkManager.CurrentRoom.Players.Count != 2
                || !Manager.UserProfileManager.EnoughPvpPoint()))
		{
            // In real PVP, with no valid match (not Joined, a room not holding exactly two
            // players, or too few PVP points), the client leaves any room and shows the lobby.
            Manager.PhotonNetworkManager.LeaveRoom();

            ShowLobby(true);
		}
        else
        {
            // Returning to a formed match (or FakePVP): this player's profile goes to the opponent
            // with ReturnBool false, and the opponent's HandleRequestPVPProfile replies with it
            // set to true.
            Hashtable sendRequestPVPProfile = new Hashtable();
            sendRequestPVPProfile.Add(ParamKeyLobby.ReturnBool, false);
            sendRequestPVPProfile.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);
            Manager.RequestManager.SendRequestPVPProfile(sendRequestPVPProfile);

            // Only acts for a non-host in real PVP whose start state is WaitingStartGame.
            SendResponseStartSetup();

            ShowLobby(false);
        }

        // Check if there is any pending message.
        if (Manager.NetworkEventManager.PendingMessage != null) {
            // A message queued by the network event manager is shown once and then cleared.
            ShowNetworkErrorPoup(loc.Get("txt_Alert"), Manager.NetworkEventManager.PendingMessage);
            Manager.NetworkEventManager.PendingMessage = null;
        }

        Debug.Log(name + " Network state: " + Manager.PhotonNetworkManager.State);
        // Connects to the master server only from Disconnected, DisconnectingFromGameserver or
        // Uninitialized, so an existing connection or room is kept. The name comes from the
        // Facebook profile when one was loaded.
        if (Manager.PhotonNetworkManager.State == ClientState.Disconnected
            || Manager.PhotonNetworkManager.State == ClientState.DisconnectingFromGameserver
            || Manager.PhotonNetworkManager.State == ClientState.Uninitialized) {
            Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", Manager.NetworkEventManager.PlayerName);
        }

        // The first-PVP-win reward popup appears only in lobby mode and only while its key is
        // still pending.
        if (showLobby && Manager.UserProfileManager.PendRewardList.Contains(DailyRewardManager.KEY_PVP_FIRST_WON))
        {
            Manager.DailyRewardManager.ShowRewardPopup(DailyRewardManager.KEY_PVP_FIRST_WON);
        }

        Debug.Log("end init lobby");
    }
	
	/// <summary>
	/// With a valid Facebook session, asks for the player's own profile and the friend list and
	/// shows "loading" until FacebookReceivedCustomRequest replaces it; without a session the
	/// status message is hidden.
	/// </summary>
	public void InitFacebook()
	{
		// Get Facebook ID, friend lists
		if (Manager.FacebookWrapper.IsSessionValid())
		{
			SendFBRequestME();
			SendFBRequestFriendList();

            stateMsg.text = loc.Get("txt_Loading");
			stateMsgObject.gameObject.SetActiveRecursively(true);
		}
		else  {
			stateMsgObject.gameObject.SetActiveRecursively(false);
		}
		
	}

    /// <summary>
    /// Paired with OnDisable so an inactive lobby gets no Photon or Facebook callbacks. All four
    /// custom handlers share CustomEventHandler, and each one filters by its own code.
    /// </summary>
    public void OnEnable()
    {
        Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
		
		Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartGame;
		Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartGame;
		Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestPVPProfile;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponsePVPProfile;

        FacebookManager.loginSucceededEvent += FacebookLoginSuccess;
        FacebookManager.loginFailedEvent += FacebookLoginFailed;
        FacebookManager.customRequestReceivedEvent += FacebookReceivedCustomRequest;
        FacebookManager.customRequestFailedEvent += FacebookCustomRequestFailed;
    }

    public void OnDisable()
    {
        Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
		
		Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestPVPProfile;
		Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponsePVPProfile;
		Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestStartGame;
		Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseStartGame;


        FacebookManager.loginSucceededEvent -= FacebookLoginSuccess;
        FacebookManager.loginFailedEvent -= FacebookLoginFailed;
        FacebookManager.customRequestReceivedEvent -= FacebookReceivedCustomRequest;
        FacebookManager.customRequestFailedEvent -= FacebookCustomRequestFailed;
    }

    /// <summary>
    /// Show lobby or game play state.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void ShowLobby(bool show)
    {
        // true shows the lobby and false shows the ready page; every UI element below derives its
        // state from this.
        showLobby = show;

        challengeButton.Visible = show;
        randomMatchButton.Visible = show;
        lobbyUpgradeButton.Visible = show;
		
		for (int i=0; i < panel.Length; i++) {
			panel[i].enabled = show;
		}
		
		// The Facebook login button shows only in lobby mode with no valid session; otherwise it
		// is hidden and the status message follows show.
		if (Manager.FacebookWrapper.IsSessionValid() || !showLobby)
		{
			facebookLoginButton.Visible = false;
			stateMsgObject.gameObject.SetActiveRecursively(show);
		}
		else
		{
			facebookLoginButton.Visible = show;
		}
		

        readyPage.Show(!show);

        // Inside a room, a Normal start state moves on to WaitingSetup, and only the host viewing
        // the ready page gets the start button.
        if (Manager.PhotonNetworkManager.CurrentRoom != null)
        {
            if (Manager.NetworkEventManager.StartGameState == StartGameState.Normal)
            {
                Manager.NetworkEventManager.StartGameState = StartGameState.WaitingSetup;
            }
            if (Manager.PhotonNetworkManager.IsHost() && !show)
            {
                startButton.Visible = true;
            }
            else
            {
                startButton.Visible = false;
            }
        }

        // Runs after the room branch, so in lobby mode both start states end as Normal,
        // HostInLobby is cleared and the start button is hidden.
        if (showLobby)
        {
            Debug.Log("tagtag");
            Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
            Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
            startButton.Visible = false;
            Manager.NetworkEventManager.HostInLobby = false;
		}
		else  {
			// The friend list is hidden on the ready page.
			friendList.HideFriendList();
		}

        startButton.SetupButton(this);
        backButton.SetupButton(!show);
	}

    /// <summary>
    /// Exits from lobby.
    /// </summary>
    public void ExitLobby()
    {   
    	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
	}
	#endregion

	
	#region Network handlers
    /// <summary>
    /// Handles the network event.
    /// </summary>
    /// <param name="e">Type.</param>
    /// <param name="data">Data.</param>
    public void HandleNetworkEvent(PhotonNetworkEvent e, object data)
    {
        // Photon events keep arriving in other scenes; only the Lobby scene reacts here.
        if (Manager.SceneManager.CurrentScene != Scene.Lobby)
            return;

        Debug.Log("**** " + name + " : " + e + " " + Manager.PhotonNetworkManager.State);

        // The first switch acts on the current client state whatever the event is; the second
        // switch below acts on the event itself.
        switch (Manager.PhotonNetworkManager.State)
        {
            case ClientState.ConnectingToGameserver:
            case ClientState.Disconnecting:
                friendList.HideFriendList();
                break;

            // Master and lobby states bring back the matchmaking buttons unless a create or random
            // join is pending; the start button is hidden except in FakePVP.
            case ClientState.ConnectingToMasterserver:
            case ClientState.ConnectedToMaster:
            case ClientState.JoinedLobby:
                // Show button
                if (!pendingCreateRoom && !joinRandomMatch)
                {
                    challengeButton.Visible = true;
                    randomMatchButton.Visible = true;
                    lobbyUpgradeButton.Visible = true;

                    if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP)
                        startButton.Visible = false;
                }
                break;

            // A second player completes the match: the ready page is shown and all pending
            // matchmaking flags reset. With one player the client keeps waiting.
            case ClientState.Joined:
                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
                {
                    ShowLobby(false);
                    pendingCreateRoom = false;
                    joinRandomMatch = false;
                    joiningRoomName = string.Empty;
                }
                friendList.HideFriendList();
                break;
        }

        switch (e)
        {
            // With nothing pending, this refreshes the friend room list (lobby only) and the
            // status message. With a pending challenge or random match, this is where the deferred
            // CreateRoom or JoinRandomRoom is sent, because the buttons send it at once only in
            // JoinedLobby.
            case PhotonNetworkEvent.RoomListUpdate:
                if (!pendingCreateRoom && !joinRandomMatch)
                {
			        if (showLobby) friendList.UpdateRoomList();

			        if (Manager.FacebookWrapper.IsSessionValid())
			        {
				        // With a Facebook session, an empty friend list shows "no friend online"
				        // and a non-empty one hides the message.
				        if (friendList.PlayerList.Count == 0)
				        {
				        	stateMsgObject.gameObject.SetActiveRecursively(true);
				    		stateMsg.text = loc.Get("txt_NoFriendOnline");
				    	}
				        else
				        {
						    stateMsgObject.gameObject.SetActiveRecursively(false);
				        }
			        }
			        else
			        {
					    stateMsgObject.gameObject.SetActiveRecursively(false);
			        }
                }
                else
                {
                    if (pendingCreateRoom)
                    {
                        retryCount++;
                        Manager.NetworkEventManager.CreateRoom(1);
                    }
                    if (joinRandomMatch)
                    {
                        Manager.NetworkEventManager.JoinRandomRoom(1);
                    }
                }
                break;
            case PhotonNetworkEvent.JoinedLobby:
                break;
            case PhotonNetworkEvent.Disconnected:
                // A disconnect only matters on the ready page in real PVP: the top popup is
                // replaced by an alert and the lobby is restored.
                if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP && !showLobby)
                {
                    Manager.PopupManager.HideLastPopup();
                    ShowNetworkErrorPoup(loc.Get("txt_Alert"), loc.Get("txt_PlayerDisconnectLobby"));
                    ShowLobby(true);
                }
                break;
            case PhotonNetworkEvent.PlayerDisconnected:
                // The opponent leaving returns to the lobby with an alert when on the ready page
                // or while joining a named room. In every case this client is marked not ready and
                // leaves the room.
                if (!showLobby || !string.IsNullOrEmpty(joiningRoomName))
                {
                    ShowNetworkErrorPoup(loc.Get("txt_Alert"), loc.Get("txt_OpponentDisconnectLobby"));
                    ShowLobby(true);
                    joiningRoomName = string.Empty;
                }
                Manager.NetworkEventManager.ClientReady = false;
                Manager.PhotonNetworkManager.LeaveRoom();
                break;
            case PhotonNetworkEvent.FailedToConnect:
                // The warning popup appears once per lobby instance, but the lobby view and
                // joiningRoomName reset on every failure.
                if (!showNetworkWarning) {
                    ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkErrorMsg"));
                    showNetworkWarning = true;
                }
                ShowLobby(true);
                joiningRoomName = string.Empty;
                break;
        }
    }
	#endregion
	#region Handle request PVP profile
	
	/// <summary>
	/// Handles the receive request send PVP profile.
	/// </summary>
	/// <param name="eventCode">Event code.</param>
	/// <param name="evData">Ev data.</param>
	public void HandleRequestPVPProfile(byte eventCode, Hashtable evData)
	{
		// Each custom handler gets every custom event, so it returns unless the event carries its
		// own request code.
		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.PVPProfile, evData)) return;
		
		// response is the same Hashtable object as evData, so the reply is built by editing the
		// received table.
		Hashtable response = evData;
		
		if (!evData.Contains((int)ParamKeyLobby.ReturnBool) && evData.Contains((int)ParamKeyLobby.PVPProfile))
		{
			Debug.Log("Require ParamKeyLobby not found");
            response.Add(ParamKeyLobby.ReturnBool, false);
			Manager.ResponseManager.SendResponsePVPProfile(response);
		}
		else
		{
            // Stores the opponent's profile, refreshes the enemy panel and replies with ReturnBool
            // true plus this player's profile, which completes the exchange begun in Start.
            Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];
			
			readyPage.EnemyInfo.RefreshInfo();
			
			Manager.NetworkEventManager.HostInLobby = true;
			
			response[ParamKeyLobby.ReturnBool] = true;
            response[ParamKeyLobby.PVPProfile] = Manager.UserProfileManager.PvpProfile;

            // UI changes only while the Lobby scene is current; the reply below is sent in any
            // scene.
            if (Manager.SceneManager.CurrentScene == Scene.Lobby)
            {
                readyPage.Show(true);

                if (Manager.PhotonNetworkManager.IsHost())
                {
                    Manager.NetworkEventManager.HostInLobby = true;
                    startButton.Visible = true;
                }
                else
                {
                    startButton.Visible = false;
                }
            }

            Manager.ResponseManager.SendResponsePVPProfile(response);
	    }
	}
	
	
	/// <summary>
	/// Handles the response send PVP profile.
	/// </summary>
	/// <param name="eventCode">Event code.</param>
	/// <param name="evData">Ev data.</param>
	public void HandleResponsePVPProfile(byte eventCode, Hashtable evData)
	{
		// Ignores events that do not carry the PVPProfile response code.
		if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.PVPProfile, evData)) return;
		
		if (!evData.Contains((int)ParamKeyLobby.ReturnBool) && evData.Contains((int)ParamKeyLobby.PVPProfile))
		{
			Debug.Log("Require ParamKeyLobby not found");
			return;
		}
		
		// ReturnBool true marks a completed exchange: the host gets the start button, the
		// opponent's profile is stored, a sound plays and the enemy panel refreshes.
		if ((bool)evData[(int)ParamKeyLobby.ReturnBool] == true)
		{
            if (Manager.PhotonNetworkManager.IsHost())
            {
                Manager.NetworkEventManager.HostInLobby = true;
                startButton.Visible = true;
            }
            else
            {
                startButton.Visible = false;
            }

            Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];

			Manager.Audio.SoundControl.PlaySFX(0);
			
			readyPage.EnemyInfo.RefreshInfo();
		}
	}

    #endregion
	#region Handle Start Game
	
	/// <summary>
	/// Handles the request send start game.
	/// </summary>
	/// <param name="eventCode">Event code.</param>
	/// <param name="evData">Ev data.</param>
	public void HandleRequestStartGame(byte eventCode, Hashtable evData)
    {
        // As in HandleRequestPVPProfile, the reply reuses and edits the received table.
        Hashtable response = evData;

		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendStartGame, evData)) return;
		
		if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
		{
			Debug.Log("ParamKeyLobby.ReturnBool not found");
            response.Add(ParamKeyLobby.ReturnBool, false);
			Manager.ResponseManager.SendResponseStartGame(response);
		}
		else
		{
            Debug.Log("tagtag");

            // On a valid start request this client replies, pays PVP_POINT_CONSUME, resets both
            // start states and loads PlayGame. The sender does the same in HandleResponseStartGame
            // when ReturnBool is true, so each player pays once.
            response[ParamKeyLobby.ReturnBool] = true;
            Manager.UserProfileManager.PvpPoint -= UserProfileManager.PVP_POINT_CONSUME;
			Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
            Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
            Manager.ResponseManager.SendResponseStartGame(response);
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
		}
	}
	
	public void HandleResponseStartGame(byte eventCode, Hashtable evData)
	{
		// Ignores events that do not carry the StartGame response code; a reply missing ReturnBool
		// or holding false also changes nothing.
		if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGame, evData)) return;
		
		if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool)) {
			Debug.Log("ParamKeyLobby.ReturnBool not found");
			return;
		}
		
		if ((bool)evData[(int)ParamKeyLobby.ReturnBool]) {
            Debug.Log("tagtag");
			Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
            Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
            Manager.UserProfileManager.PvpPoint -= UserProfileManager.PVP_POINT_CONSUME;
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
		}
	}
	#endregion
	

	/// <summary>
	/// Acknowledges start setup only for a non-host in real PVP whose start state is
	/// WaitingStartGame; hosts and every other state send nothing.
	/// </summary>
	void SendResponseStartSetup()
	{
		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && !Manager.PhotonNetworkManager.IsHost() && Manager.NetworkEventManager.StartGameState == StartGameState.WaitingStartGame)
		{
			Manager.NetworkEventManager.SendResponseStartSetup();
		}
	}
	
	public void OnGUI2()
	{
		Vector2 pos = new Vector2(Screen.width - 100, Screen.height / 2);
		
		if (GUI.Button(new Rect(pos.x, pos.y + 40, 100, 40), "+10 energy")) {
			Manager.UserProfileManager.PvpPoint += 10;
		}
		
		if (GUI.Button(new Rect(pos.x, pos.y + 80, 100, 40), "-10 energy")) {
			Manager.UserProfileManager.PvpPoint -= 10;
		}
		
		GUI.color = Color.black;
		GUI.Label(new Rect(10, 10, 120, 20), Manager.PhotonNetworkManager.perferServerRegion.ToString());
	}
	
	/// <summary>
	/// Called when the opponent has finished setup, to switch to the ready page.
	/// </summary>
	public void ReceiveClientFinishSetup()
	{
		ShowLobby(false);
	}

    /// <summary>
    /// Both checks always run, so with no internet and a failed acceptance test two popups appear.
    /// The result is false if either check fails.
    /// </summary>
    public bool CheckValidConnectionState() {
        bool valid = Manager.NetworkEventManager.IsConnectedToInternet();
        bool pass = Manager.NetworkEventManager.PassAcceptanceTest();
        bool ret = true;

        if (!valid) {
            ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkErrorMsg")); 
			ret = false;
        }
        if (!pass) {
            ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkSlowMsg"));
			ret = false;
        }
        return ret;
    }
	
	/// <summary>
	/// Builds a Lobby-type popup from string attributes and passes no callback, so dismissing it
	/// does nothing further.
	/// </summary>
	public void ShowNetworkErrorPoup(string title, string message)
    {
		Debug.Log("------ ShowNetworkErrorPoup");
        Hashtable payload = new Hashtable();
        payload.Add("Title", title);
        payload.Add("PopupIcon", "icon_caution");
        payload.Add("Message", message);
        payload.Add("OKButtonLabel", Localization.instance.Get("txt_Back"));
        payload.Add("CloseButtonVisible", "false");

        string key = ((int)PopupType.Lobby).ToString();

        Definition def = new Definition(key);
        def.AttributeMap = payload;

        Manager.PopupManager.ShowPopup(null, def);
	}
	
	/// <summary>
	/// Uses the message popup type. Confirming it leaves the lobby through
	/// PressNetworkConnectionErrorPoup.
	/// </summary>
	public void ShowNetworkConnectionErrorPoup(string message)
	{
		Hashtable payload = new Hashtable();
        payload.Add("PopupIcon", "icon_caution");
        payload.Add("Title", loc.Get("txt_Warning"));
        payload.Add("Message", message);
        payload.Add("OKButtonLabel", loc.Get(" "));
        payload.Add("CloseButtonVisible", "False");
        payload.Add("CancelButtonVisible","False");

        string key = ((int)PopupType.Massage).ToString();

        Definition def = new Definition(key);
        def.AttributeMap = payload;

        Manager.PopupManager.ShowPopup(PressNetworkConnectionErrorPoup, def);
	}
	
    /// <summary>
    /// Only Confirm acts, by exiting to map selection; Cancel and Close keep the player in the
    /// lobby.
    /// </summary>
    void PressNetworkConnectionErrorPoup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
			{
			    ExitLobby();
                break;
			}
			case PopupResponse.Cancel:
			{
			    break;
			}
			case PopupResponse.Close:
			{
				break;
			}
        }
    }
	
	/// <summary>
	/// The message is formatted with the localised names of the selected hero and of the PVP cost
	/// item, both read from config definitions by internal key.
	/// </summary>
	public void ShowPvpPointNotEnoughErrorPoup()
	{
		Definition pvpCostDef = Manager.ItemConfig.GetDefinitionByInternalKey("CI20");
		
		Hashtable payload = new Hashtable();
        payload.Add("Title", loc.Get("txt_Warning"));
        payload.Add("PopupIcon", "icon_caution");

        Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(Manager.UserProfileManager.GetSelectedProfile().HeroKey);

        payload.Add("Message", string.Format(loc.Get("txt_EnergyNotEnough"), loc.Get((string)heroDef.AttributeMap["name"]), loc.Get((string)pvpCostDef.AttributeMap["name"])));
        payload.Add("OKButtonLabel", loc.Get("txt_Back"));
        payload.Add("CloseButtonVisible", "false");

        string key = ((int)PopupType.Lobby).ToString();

        Definition def = new Definition(key);
        def.AttributeMap = payload;

        Manager.PopupManager.ShowPopup(null, def);
	}
	

	/// <summary>
	/// Disconnects right after showing the popup; confirming it reconnects to the master server
	/// through PressJoinRoomFailPopup.
	/// </summary>
	public void ShowJoinRoomErrorPoup()
	{
		Hashtable payload = new Hashtable();
        payload.Add("Title", " ");
        payload.Add("Message", loc.Get("txt_JoinFailMsg"));
        payload.Add("OKButtonLabel", loc.Get("txt_Back"));
        payload.Add("CloseButtonVisible", "false");

        string key = ((int)PopupType.Lobby).ToString();

        Definition def = new Definition(key);
        def.AttributeMap = payload;

        Manager.PopupManager.ShowPopup(PressJoinRoomFailPopup, def);
		
		Manager.PhotonNetworkManager.Disconnect();
	}
	
    void PressJoinRoomFailPopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                // Connect again
                Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", Manager.NetworkEventManager.PlayerName);
                break;
            case PopupResponse.Cancel:
                // Nothing to do
                break;
			case PopupResponse.Close:
				
				break;
        }
    }
	
	
    #region Facebook
	
	/// <summary>
	/// Asks for the friends who also use this app, with their id, name and square picture.
	/// FacebookReceivedCustomRequest parses the reply.
	/// </summary>
	void SendFBRequestFriendList()
	{
		Debug.Log("SendFBRequestFriendList");
        
		Dictionary<string,string> parameters = new Dictionary<string,string>();
        parameters.Add("query", "select uid, name, is_app_user, pic_square from user where uid in (select uid2 from friend where uid1=me()) and is_app_user=1");
		Manager.FacebookWrapper.RestRequest("fql.query", "POST", parameters);
	}
	
    /// <summary>
    /// Error and empty replies are dropped. On success the Facebook id and name become the network
    /// player id and name and the PVP profile name, the picture URL is built from the id, and the
    /// PVP profile is reloaded.
    /// </summary>
    void SendFBRequestME()
	{
		Facebook.instance.graphRequest("me", Prime31.HTTPVerb.GET, delegate(string error, object obj){
			if (error != null) return;
			if (obj == null) return;
			
			Hashtable responseDict = (Hashtable)obj;
            Manager.NetworkEventManager.PlayerID = (string)responseDict["id"];
            Manager.NetworkEventManager.PlayerName = (string)responseDict["name"];
            Manager.UserProfileManager.PvpProfile.PlayerName = Manager.NetworkEventManager.PlayerName;
            Manager.NetworkEventManager.PlayerPic = "https://graph.facebook.com/" + Manager.NetworkEventManager.PlayerID + "/picture";
            Manager.UserProfileManager.ReloadPVPProfile();

			Debug.Log("FB me : " + Manager.NetworkEventManager.PlayerID + ":" + Manager.UserProfileManager.PvpProfile.PlayerName);
			
		});
	}
	
    /// <summary>
    /// Repeats the requests and loading message of InitFacebook for a fresh login, then posts a
    /// feed entry, logs an analytics event and completes the FBLogin action.
    /// </summary>
    void FacebookLoginSuccess()
    {
        Debug.Log(name + " FacebookLoginSuccess call back " + name);
		
		SendFBRequestME();
		SendFBRequestFriendList();

        stateMsg.text = loc.Get("txt_Loading");
        stateMsgObject.gameObject.SetActiveRecursively(true);
		
		Manager.FacebookWrapper.PostFeed();
        Muneris.LogEvent("[PVP] Facebook Login");

        Manager.M2Wrapper.CompleteAction("FBLogin");
    }

    void FacebookLoginFailed(string error)
    {
        Debug.Log(name + " Facebook login failed: " + error);
    }
	
    /// <summary>
    /// Rebuilds the friend list from the request result, refreshes the room list in lobby mode, and
    /// sets the status message from the friend count.
    /// </summary>
    void FacebookReceivedCustomRequest(object obj)
    {
        Debug.Log(name + " facebookReceivedCustomRequest");
        friendList.ParseFriendList(obj);

        if (showLobby)
            friendList.UpdateRoomList();
			
		if (friendList.PlayerList.Count == 0)
		{
			stateMsgObject.gameObject.SetActiveRecursively(true);
			stateMsg.text = loc.Get("txt_NoFriendOnline");
		}
		else
		{
			stateMsgObject.gameObject.SetActiveRecursively(false);
		}
	
        // Reconnect PUN to add userId
        if (showLobby)
            Manager.PhotonNetworkManager.Disconnect();
    }

    void FacebookCustomRequestFailed(string error)
    {
        Debug.Log(name + "facebookCustomRequestFailed failed: " + error);
    }
	
	#endregion
	
	#region Button handlers
	/// <summary>
	/// Creates the room at once only in JoinedLobby; otherwise pendingCreateRoom makes the next
	/// RoomListUpdate create it.
	/// </summary>
	public void PressChallengeButton()
	{
        Debug.Log("PressChallengeButton " + Manager.PhotonNetworkManager.State);
        if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby)
        {
            retryCount++;
            Manager.NetworkEventManager.CreateRoom(1);
        }
		
		friendList.HideFriendList();
		
        pendingCreateRoom = true;
        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

        Muneris.LogEvent("[PVP] Create Room");
	}
	
	/// <summary>
	/// Joins at once only in JoinedLobby; otherwise joinRandomMatch makes the next RoomListUpdate
	/// send the join.
	/// </summary>
	public void PressRandomMatchButton()
	{
        Debug.Log("PressRandomMatchButton " + Manager.PhotonNetworkManager.State);
        if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby)
        {
            Debug.Log("Join immediately " + Manager.PhotonNetworkManager.State);
            Manager.NetworkEventManager.JoinRandomRoom(1);
        }

        friendList.HideFriendList();		
		stateMsgObject.gameObject.SetActiveRecursively(false);

		joinRandomMatch = true;
        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

        Muneris.LogEvent("[PVP] Seek for Randam Match");
	}
	
	/// <summary>
	/// Only plays the button sound and logs an analytics event.
	/// </summary>
	public void PressJoinButton()
	{
        Debug.Log("PressJoinButton " + Manager.PhotonNetworkManager.State);
        
        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

        Muneris.LogEvent("[PVP] Join Game");
	}
	
	/// <summary>
	/// In FakePVP, a WaitingStartGame client pays points and starts play locally, and any other
	/// state goes to SelectionMenu. In real PVP nothing happens unless ClientReady is set. A
	/// WaitingStartGame client sends the start request, which HandleRequestStartGame answers; any
	/// other state sends a start-setup request and goes to SelectionMenu.
	/// </summary>
	public void PressStartButton()
	{
		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
        {
            if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
            {
                Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
                Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
                Manager.UserProfileManager.PvpPoint -= UserProfileManager.PVP_POINT_CONSUME;
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
            }
            else
            {
		        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
            }
        }
		else if (Manager.NetworkEventManager.ClientReady)
        {
			if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
            {
                Hashtable payload = new Hashtable();
                payload.Add(ParamKeyLobby.ReturnBool, false);
				Manager.RequestManager.SendRequestStartGame(payload);
			}
			else
            {
		        Hashtable payload = new Hashtable();
                payload.Add(ParamKeyLobby.ReturnBool, false);
				Manager.RequestManager.SendRequestStartSetup(payload);
				
		        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
			}
        }
	}
	
	/// <summary>
	/// Restores only the lobby UI, the PVP mode (which also resets FakePVP) and the start states;
	/// leaving the Photon room is up to the caller, as in LobbyBackButton.OnClick.
	/// </summary>
	public void PressLeaveRoomButton()
	{
        ShowLobby(true);
        Debug.Log("tagtag");
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
        Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
        Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
	}

    #endregion
}
