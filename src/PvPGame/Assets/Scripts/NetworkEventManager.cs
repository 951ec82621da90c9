/*
 * Runs two-player matchmaking and the pre-game handshake over a Photon load-balancing connection,
 * and adds PvP points as time passes. Start connects to the master server when auto-login is on
 * and subscribes HandleNetworkEvent to connection events, while OnEnable subscribes the custom
 * request and response handlers. Update services the connection every frame, then runs the room
 * latency check and point regeneration. Connection events lead to room creation or random joins,
 * and failures retry with a new room-name suffix or a lower priority. When a second player joins,
 * the client sends a ready request with its profile and the host replies with its own, so each
 * side stores the other's profile; a start-setup request then sends the receiver to the selection
 * menu, and its response marks the other side as waiting to start.
 */
using System;
using System.Collections;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;
using Random = UnityEngine.Random;

public class NetworkEventManager : MonoBehaviour
{
    /// <summary>
    /// Passed with AppVersion and the player name to every ConnectToMaster call in this class.
    /// </summary>
    private const string AppId = "YOUR_PHOTON_APP_ID";
    private const string AppVersion = "1.0";

    public StartGameState StartGameState
    {
        get
        { return startGameState; }
        set { startGameState = value; }

    }

    public StartGameState ClientStartState
    {
        get
        {
            return clientStartState;
        }

        set
        {
            clientStartState = value;
        }
    }

    public string PlayerID
    {
        get
        {
            return playerID;
        }

        set
        {
            playerID = value;
        }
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

    public bool HostInLobby
    {
        get
        {
            return hostInLobby;
        }

        set
        {
            hostInLobby = value;
        }
    }

    public bool ClientReady
    {
        get
        {
            return clientReady;
        }

        set
        {
            clientReady = value;
        }
    }

    public string RoomName
    {
        get
        {
            return roomName;
        }

        set
        {
            roomName = value;
        }
    }

    public Lobby Lobby
    {
        get
        {
            return lobby;
        }

        set
        {
            lobby = value;
        }
    }

    /// <summary>
    /// Read live from the peer on each access, so PassAcceptanceTest always compares the current
    /// value, which Photon reports in milliseconds.
    /// </summary>
    public int RoundTripTime
    {
        get
        {
            return Manager.PhotonNetworkManager.loadBalancingPeer.RoundTripTime;
        }
    }

    public string PendingMessage
    {
        get
        {
            return pendingMessage;
        }

        set
        {
            pendingMessage = value;
        }
    }

    /// <summary>
    /// Read only by the debug overlay in OnGUI2.
    /// </summary>
    public bool DisableMsg = false;
    private Lobby lobby;
    private string statusMsg = string.Empty;
    private bool clientReady;
    private StartGameState startGameState;
    private StartGameState clientStartState;
    private bool hostInLobby = false;

    //Player infor
    private String playerID = "000000";
    /// <summary>
    /// The index is drawn with Random.Range(0, Length - 1); with this single entry that is Range(0,
    /// 0), which returns 0, so the name is always "Player".
    /// </summary>
    private String[] DEFAULT_PLAYER_NAME = new String[] { "Player" };

    // Room Name
    int retryCount = 0;
    /// <summary>
    /// Priority of the room being sought or created; RandomJoinFailed counts it down toward 0, and
    /// CreatedRoom resets it to 0.
    /// </summary>
    int roomPriority = 0;
    String roomName = null;
    /// <summary>
    /// Value returned by GetNextPvpRemainTime, recomputed by UpdatePvpPoint only while points are
    /// below the maximum.
    /// </summary>
    int nextPvpPointTime = 0;

    /// <summary>
    /// Largest round-trip time PassAcceptanceTest accepts before a room is created or kept.
    /// </summary>
    public int MAX_DEPLY = 600;

    // Player infor
    String playerName;
    String playerPic = null;

    // Pending Message:
    String pendingMessage = null;

    // Use this for initialization
    public void Start()
    {
        // The device identifier becomes the room-name prefix, so rooms from different devices get
        // different names and only the retry suffix changes between attempts on one device.
        roomName = SystemInfo.deviceUniqueIdentifier;

        // Without a valid Facebook session the player gets the default name; with one, the name
        // comes later from the graph request in InitFacebook, so the connect below uses whatever
        // playerName holds at this point.
        if (!Manager.FacebookWrapper.IsSessionValid())
        {
            playerName = DEFAULT_PLAYER_NAME[Random.Range(0, DEFAULT_PLAYER_NAME.Length - 1)];
            Manager.UserProfileManager.ReloadPVPProfile();
        }

        if (Manager.UserProfileManager.PVPAutoLogin)
        {
            Manager.PhotonNetworkManager.ConnectToMaster(AppId, AppVersion, playerName);
        }

        // Connection callbacks go only to HandleNetworkEvent; custom game messages are wired up
        // separately in OnEnable.
        Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;

        InitFacebook();
    }

    public void OnEnable()
    {
        // Removing each handler before adding it keeps the count at one per handler when the
        // component is enabled again; removing a delegate that is not subscribed has no effect.
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestPVPAlert;

        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestPVPAlert;


        Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseStartSetup;

        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartSetup;

        //in case createroom follow "OnJoinedLobby".
        //it is depend on configuration while creating new PhotonNetworkManger
        if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby && PassAcceptanceTest())
        {
            CreateRoom();
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // During play in a PvP mode only servicing and point regeneration run, so a high
        // round-trip time cannot make CheckValidRoomState leave the room mid-match.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP ||
            Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
        {
            if (Manager.SceneManager != null && Manager.SceneManager.CurrentScene == Scene.PlayGame)
            {
                Manager.PhotonNetworkManager.Service();
                UpdatePvpPoint();
                return;
            }

        }

        Manager.PhotonNetworkManager.Service();

        CheckValidRoomState();
        UpdatePvpPoint();
    }

    public void CreateRoom()
    {
        CreateRoom(0);
    }
    // Each room add one propertise to distinguish host player
    public void CreateRoom(int priority)
    {
        // Only these keys are shown in the lobby listing, so a random join can filter on AllowJoin
        // and Priority; SelectedHero is stored on the room but is not listed.
        string[] roomPropsInLobby = { "HostPlayer", "ClientPlayer", "AllowJoin", "HostPlayerID", "ClientPlayerID", "Priority" };
        Hashtable customRoomProperties = new Hashtable();

        //check can join
        customRoomProperties.Add("AllowJoin", Manager.UserProfileManager.EnoughPvpPoint() && Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP);
        customRoomProperties.Add("SelectedHero", Manager.UserProfileManager.GetSelectedProfile().HeroKey);

        //check priority
        if (priority > 0)
        {
            roomPriority = priority;
            customRoomProperties.Add("Priority", priority);
        }

        //Add player infor
        if (playerName == null)
        {
            playerName = DEFAULT_PLAYER_NAME[Random.Range(0, DEFAULT_PLAYER_NAME.Length - 1)];
        }

        customRoomProperties.Add("HostPlayer", PlayerName);
        customRoomProperties.Add("HostPlayerID", PlayerID);

        // Draft match inside same game
        Manager.PhotonNetworkManager.CreateRoom(roomName + retryCount.ToString("000"),
                                                    true,                   // isVisible - set to false to hide it and prevent joining (allows for manual matchmaking)
                                                    true,                  // isOpen - set to false to prevent anyone else from joining it
                                                    2,
                                                    customRoomProperties,   // custom room properties that will exist until this room gets destroyed
                                                    roomPropsInLobby);      // these properties of the custom room will be listed in the lobby
    }

    public void JoinRandomRoom()
    {
        JoinRandomRoom(0);
    }

    /// <summary>
    /// Joins any open room of at most 2 players whose AllowJoin matches this player's, and when
    /// priority is above 0, whose Priority also matches.
    /// </summary>
    public void JoinRandomRoom(int priority)
    {
        Debug.Log("Try JoinRandomRoom");
        Hashtable joinFilterMatchProperties = new Hashtable();

        //check can join
        joinFilterMatchProperties.Add("AllowJoin", Manager.UserProfileManager.EnoughPvpPoint() && Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP);

        //check priority
        if (priority > 0)
        {
            roomPriority = priority;
            joinFilterMatchProperties.Add("Priority", priority);
        }

        Manager.PhotonNetworkManager.JoinRandomRoom(joinFilterMatchProperties, 2);
    }

    /// <summary>
    /// This subscribes without removing first, so each call adds another subscription of these four
    /// handlers on top of any made in OnEnable; the PvP alert handler is not included.
    /// </summary>
    public void AddCustomHandler()
    {
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseClientReady;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartSetup;
        Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartSetup;
    }

    // Check the RoundTripTime to see if user will close to disconnection range.
    // close to disconnection range -> leave the room and JoinRandomRoom again -> it will get better delay room
    public void CheckValidRoomState()
    {
        // Latency is not checked in the Lobby or PlayGame scenes, so a room that already holds a
        // match is never left because of lag.
        if (Manager.SceneManager.CurrentScene == Scene.PlayGame ||
            Manager.SceneManager.CurrentScene == Scene.Lobby)
        {
            return;
        }

        // For example, a round-trip time of 750 is above the limit of 600, so a joined room is
        // left; the LeaveRoom call itself does not rejoin or search for another room.
        if (Manager.PhotonNetworkManager.State == ClientState.Joined && !PassAcceptanceTest())
        {
            Manager.PhotonNetworkManager.LeaveRoom();
        }
    }

    // Return true if delay <= MAX_DEPLY
    public bool PassAcceptanceTest()
    {
        return RoundTripTime <= MAX_DEPLY;
    }

    public bool IsConnectedToInternet()
    {
        bool isConnected = false;
        // Reports a connection only for Wi-Fi/LAN or carrier data reachability; any other
        // reachability state returns false.
        if (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaLocalAreaNetwork
            || iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaCarrierDataNetwork)
        {
            isConnected = true;
        }

        return isConnected;
    }

    public void PressPVPAlertPopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                // Confirm moves to the Lobby scene only if the opponent is still in the room;
                // otherwise an informational popup with no callback is shown instead.
                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
                {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
                }
                else
                {
                    Localization localization = Localization.instance;
                    Hashtable attributeMap = new Hashtable();
                    attributeMap.Add("Title", " ");
                    attributeMap.Add("Message", localization.Get("txt_GameNotAvailable"));
                    attributeMap.Add("OKButtonLabel", " ");
                    attributeMap.Add("CloseButtonVisible", "False");
                    attributeMap.Add("CancelButtonVisible", "False");
                    attributeMap.Add("PopupIcon", "icon_caution");

                    string Id = ((int)PopupType.Massage).ToString();
                    Definition definition = new Definition(Id);
                    definition.AttributeMap = attributeMap;
                    Manager.PopupManager.ShowPopup(null, definition);
                }
                break;
            case PopupResponse.Cancel:
                //Request
                SendRequestPVPAlert();
                break;
            case PopupResponse.Close:
                break;
        }
    }

    public void AutoLoginChange()
    {
        if (Manager.UserProfileManager.PVPAutoLogin)
        {
            // Turning auto-login on connects at once, and turning it off disconnects; the
            // Disconnected case in HandleNetworkEvent reconnects only while auto-login stays on.
            Manager.PhotonNetworkManager.ConnectToMaster(AppId, AppVersion, playerName); //"1.0" is the version of the game, do not change that.
        }
        else
        {
            Manager.PhotonNetworkManager.Disconnect();
        }
    }

    public void SendRequestPVPAlert()
    {
        // The local ready flag is cleared before the reject request is sent.
        ClientReady = false;
        Hashtable sendData = new Hashtable();
        sendData.Add(ParamKeyLobby.RejectPVPAlert, true);

        Manager.RequestManager.SendRequestPVPAlert(sendData);
    }

    /// <summary>
    /// Sends ReturnBool true, which the other side's HandleResponseStartSetup reads to set its
    /// client start state to WaitingStartGame.
    /// </summary>
    public void SendResponseStartSetup()
    {
        Hashtable sendData = new Hashtable();
        sendData.Add(ParamKeyLobby.ReturnBool, true);
        Manager.ResponseManager.SendResponseStartSetup(sendData);
    }

    // Callbacks for Network Events
    public void HandleNetworkEvent(PhotonNetworkEvent e, System.Object data)
    {
        // Connection events are ignored during play, so disconnect messages, reconnects and room
        // retries only happen outside PlayGame.
        if (Manager.SceneManager.CurrentScene == Scene.PlayGame)
        {
            return;
        }

        switch (e)
        {
            case PhotonNetworkEvent.Disconnected:
                // we have left the Realtime Cloud
                statusMsg = string.Empty;
                if (Manager.UserProfileManager.PVPAutoLogin)
                {
                    Manager.PhotonNetworkManager.ConnectToMaster(AppId, AppVersion, playerName); //reconnect if autologin
                }

                if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP &&
                    Manager.SceneManager.CurrentScene == Scene.SelectionMenu)
                {
                    Debug.Log("You disconnect in scene " + Manager.SceneManager.CurrentScene + " " + lobby);
                    pendingMessage = Localization.instance.Get("txt_PlayerDisconnectLobby");
                }

                break;

            case PhotonNetworkEvent.PlayerConnected:
                // The challenge popup is offered only when the room is full, no other popup is
                // showing, and the player is not already in the Lobby scene.
                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2 && !Manager.PopupManager.IsShowing &&
                        Manager.SceneManager.CurrentScene != Scene.Lobby)
                {
                    Debug.Log("----- Player Room is ready");
                    Localization localization = Localization.instance;
                    Hashtable attributeMap = new Hashtable();
                    attributeMap.Add("Title", " ");
                    attributeMap.Add("Message", localization.Get("txt_ReadyForChallenge"));
                    attributeMap.Add("OKButtonLabel", localization.Get("txt_Yes"));
                    attributeMap.Add("CancelButtonLabel", localization.Get("txt_No"));

                    string Id = ((int)PopupType.Massage).ToString();
                    Definition definition = new Definition(Id);
                    definition.AttributeMap = attributeMap;
                    Manager.PopupManager.ShowPopup(PressPVPAlertPopup, definition);
                }

                break;

            case PhotonNetworkEvent.JoinedRoom:
                Debug.Log("Room joined");
                // Only the joining client starts the ready handshake; the host answers it in
                // HandleRequestClientReady with its own profile.
                if (!Manager.PhotonNetworkManager.IsHost())
                {
                    //player request for start the setup
                    Hashtable sendData = new Hashtable();

                    sendData.Add(ParamKeyLobby.ReturnBool, false);//Only for confirmation is alive
                    sendData.Add(ParamKeyLobby.StartGameState, false);//ask start game 
                    sendData.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);

                    Manager.RequestManager.SendRequestClientReady(sendData);
                }

                break;

            case PhotonNetworkEvent.CreatedRoom:
                Debug.Log("Room Created");
                roomPriority = 0;

                break;

            case PhotonNetworkEvent.CreateRoomFailed:
                // The retry uses the next name suffix and keeps the same priority.
                retryCount++;
                statusMsg = "create room fail, creating a new room, name : room" + retryCount.ToString("000");
                CreateRoom(roomPriority);

                break;

            case PhotonNetworkEvent.RandomJoinFailed:
                statusMsg = "Random join fail  , no game room find";

                //Client can no find suitable room, try again with nice time
                Debug.Log(statusMsg);
                // Priority steps down by one per failure; for example starting at 2, joins are
                // tried at 1 and then at 0 with no Priority filter, and the next failure gives -1,
                // which makes this player create a room with priority 1.
                retryCount++;
                if (roomPriority - 1 >= 0)
                {
                    roomPriority = roomPriority - 1;
                    JoinRandomRoom(roomPriority);
                }
                else
                {
                    CreateRoom(1);
                }

                break;

            case PhotonNetworkEvent.JoinedLobby:

                // A room is created only if the current round-trip time passes PassAcceptanceTest;
                // otherwise the player stays in the lobby until OnEnable or a later JoinedLobby
                // tries again.
                if (Manager.SceneManager.CurrentScene != Scene.Lobby && PassAcceptanceTest())
                {
                    CreateRoom();
                }

                break;

            case PhotonNetworkEvent.JoinRoomFailed:
                // A failed direct join closes the whole connection rather than retrying;
                // reconnecting then depends on auto-login in the Disconnected case.
                Manager.PhotonNetworkManager.Disconnect();
                statusMsg = " join fail ";

                break;

            case PhotonNetworkEvent.PlayerDisconnected:

                if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP
                &&
                Manager.SceneManager.CurrentScene == Scene.SelectionMenu)
                {
                    Debug.Log("Opponent disconnect in scene " + Manager.SceneManager.CurrentScene + " " + lobby);
                    pendingMessage = Localization.instance.Get("txt_OpponentDisconnectLobby");
                }
                break;
            default:
                break;
        }
    }

    public void HandleRequestPVPAlert(byte eventCode, Hashtable evData)
    {
        // Every custom event reaches every subscribed handler, so each one first checks the
        // request or response code and ignores messages meant for the others.
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendRejectPVP, evData))
        {
            return;
        }

        // This is the same Hashtable as evData, not a copy, so keys added to sendData also appear
        // in evData.
        Hashtable sendData = evData;

        if (!evData.Contains((int)ParamKeyLobby.RejectPVPAlert))
        {
            Debug.Log("Require RejectPVPAlert not found");
            sendData.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseClientReady(sendData);
            return;
        }

        // The rejected player gets a generated enemy profile and switches to FakePVP, leaves the
        // room, and is shown the start button.
        if (lobby != null)
        {
            Manager.UserProfileManager.EnemyProfile = new PVPProfile(
                        true, true);

            Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
            Manager.PhotonNetworkManager.LeaveRoom();

            lobby.ShowLobby(false);

            lobby.StartButton.Visible = true;
        }
    }

    public void HandleRequestClientReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendReady, evData))
        {
            return;
        }

        Hashtable sendData = evData;

        if (!evData.Contains((int)ParamKeyLobby.ReturnBool) || !evData.Contains((int)ParamKeyLobby.PVPProfile))
        {
            Debug.Log("Require ParamKeyLobby not found");
            sendData.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseClientReady(sendData);
            return;
        }

        // The host marks the client ready and stores the client's profile as the enemy before
        // replying with its own profile.
        clientReady = true;

        Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];

        sendData[ParamKeyLobby.ReturnBool] = true;

        // InLobby tells the client whether the host is already in the Lobby scene; the client
        // stores it in hostInLobby.
        sendData[ParamKeyLobby.InLobby] = (Manager.SceneManager.CurrentScene.ToString() == Scene.Lobby.ToString());
        sendData[ParamKeyLobby.PVPProfile] = Manager.UserProfileManager.PvpProfile;

        if (lobby != null && Manager.SceneManager.CurrentScene.ToString() == Scene.Lobby.ToString())
        {
            lobby.ReadyPage.Show(true);
        }

        Manager.ResponseManager.SendResponseClientReady(sendData);
    }

    public void HandleResponseClientReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.ClientReady, evData))
        {
            return;
        }

        // A response missing any of the three keys is dropped without changing the ready state.
        if (!evData.Contains((int)ParamKeyLobby.ReturnBool) || !evData.Contains((int)ParamKeyLobby.InLobby) || !evData.Contains((int)ParamKeyLobby.PVPProfile))
        {
            Debug.Log("Require ParamKeyLobby not found");
            return;
        }
        bool result = (bool)evData[(int)ParamKeyLobby.ReturnBool];

        if (result)
        {
            clientReady = true;
            hostInLobby = (bool)evData[(int)ParamKeyLobby.InLobby];

            Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[(int)ParamKeyLobby.PVPProfile];

            if (lobby != null && Manager.SceneManager.CurrentScene.ToString() == Scene.Lobby.ToString())
            {
                lobby.ReadyPage.Show(true);
            }
        }
    }

    public void HandleRequestStartSetup(byte eventCode, Hashtable evData)
    {
        Hashtable sendData = evData;
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendStartSetup, evData))
        {
            return;
        }

        if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
        {
            Debug.Log("ParamKeyLobby.ReturnBool not found");
            sendData.Add(ParamKeyLobby.ReturnBool, false);
            Manager.ResponseManager.SendResponseStartSetup(sendData);
            return;
        }

        // A valid start-setup request moves this player to the selection menu.
        sendData[ParamKeyLobby.ReturnBool] = true;
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);

    }

    public void HandleResponseStartSetup(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartSetup, evData))
        {
            return;
        }

        if (!evData.ContainsKey((int)ParamKeyLobby.ReturnBool))
        {
            Debug.Log("ParamKeyLobby.ReturnBool not found");
            return;
        }
        // Only a true result sets the client start state and notifies the lobby; a false result
        // changes nothing.
        bool result = (bool)evData[(int)ParamKeyLobby.ReturnBool];


        if (result)
        {
            clientStartState = StartGameState.WaitingStartGame;
            if (lobby != null)
            {
                lobby.ReceiveClientFinishSetup();
            }
        }
    }

    /// <summary>
    /// The time of the last point gain is stored in player preferences as an invariant-culture
    /// string, so it survives restarts and parses the same way in any locale.
    /// </summary>
    System.DateTime LastGetPVPDateTIME
    {
        get
        {
            // The first read stores the current time, so on a new install no points accrue for
            // time before that read.
            if (!PlayerPrefs.HasKey("LastPvpPointTime"))
            {
                Debug.Log(System.DateTime.Now.ToString());
                PlayerPrefs.SetString("LastPvpPointTime", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Convert.ToDateTime(PlayerPrefs.GetString("LastPvpPointTime"), System.Globalization.CultureInfo.InvariantCulture);
        }

        set
        {
            PlayerPrefs.SetString("LastPvpPointTime", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// One point is added for each full 30 seconds since the stored time; for example, 95 seconds
    /// with 5 points gives 5 + 3 = 8.
    /// </summary>
    private void UpdatePvpPoint()
    {
        float currentLeftPVP = Manager.UserProfileManager.PvpPoint;

        if (currentLeftPVP < UserProfileManager.PVP_POINT_MAX)
        {
            DateTime now = System.DateTime.Now;
            TimeSpan diff = now - LastGetPVPDateTIME;

            float prePvpPoint = currentLeftPVP;
            currentLeftPVP = currentLeftPVP + (float)Math.Truncate(diff.TotalSeconds / 30d);
            // With the same figures, 95 % 30 = 5 and 8 % 30 = 8, so the stored time is 900 - 5 -
            // 240 = 655.
            nextPvpPointTime = (int)(900d - diff.TotalSeconds % 30d - (currentLeftPVP % 30f) * 30f);

            // The stored time moves to now only when at least one point was gained, so any seconds
            // beyond the last full 30 are not carried over; with no gain, time keeps accruing from
            // the old stamp.
            if (currentLeftPVP > prePvpPoint)
            {
                LastGetPVPDateTIME = now;
            }
            else
            {
                currentLeftPVP = prePvpPoint;
            }

            Manager.UserProfileManager.PvpPoint = currentLeftPVP;
            // If the current point total changes whether the player can join, the room's AllowJoin
            // property is updated so random joins use the new value.
            if (Manager.PhotonNetworkManager.CurrentRoom != null &&
                Manager.PhotonNetworkManager.CurrentRoom.CustomProperties["AllowJoin"] != null)
            {
                bool canjoin = (bool)Manager.PhotonNetworkManager.CurrentRoom.CustomProperties["AllowJoin"];

                if (canjoin != Manager.UserProfileManager.EnoughPvpPoint())
                {
                    Hashtable joinFilterMatchProperties = new Hashtable();

                    //check can join
                    joinFilterMatchProperties.Add("AllowJoin", Manager.UserProfileManager.EnoughPvpPoint() && Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP);

                    Manager.PhotonNetworkManager.CurrentRoom.SetCustomProperties(joinFilterMatchProperties);
                }
            }
        }
        else
        {
            // At or above the maximum the stamp is kept at now, so accrual begins only once the
            // points drop below the maximum.
            LastGetPVPDateTIME = System.DateTime.Now;
        }
    }

    public int GetNextPvpRemainTime()
    {
        return nextPvpPointTime;
    }

    public void InitFacebook()
    {
        if (Manager.FacebookWrapper.IsSessionValid())
        {
            SendFBRequestME();
        }
    }

    void SendFBRequestME()
    {
        // On an error or an empty result the callback returns and leaves the player name and ID as
        // they were; on success it sets the ID, name and picture address, and reloads the PvP
        // profile.
        Facebook.instance.graphRequest("me", Prime31.HTTPVerb.GET, (error, obj) =>
        {
            if (error != null)
            {

                return;
            }
            if (obj == null)
            {
                return;
            }

            var dict = (System.Collections.Hashtable)obj;
            PlayerID = (string)dict["id"];
            PlayerName = (string)dict["name"];

            Manager.UserProfileManager.PvpProfile.PlayerName = playerName;
            PlayerPic = "https://graph.facebook.com/" + PlayerID + "/picture";
            Manager.UserProfileManager.ReloadPVPProfile();

            Debug.Log(this.name + " FB me : " + PlayerID + ":" + Manager.UserProfileManager.PvpProfile.PlayerName);
        });
    }

    public void OnGUI2()
    {

        GUI.color = Color.black;

        // The overlay shows the connection's player ID, name, current round-trip time and the
        // latency limit near the top centre of the screen.
        if (DisableMsg || true)
        {
            var center = new Vector2(Screen.width / 2, 40);
            GUI.Label(new Rect(center.x - 140, center.y - 40, 100, 50), "PlayerID: " + Manager.PhotonNetworkManager.PlayerId);
            GUI.Label(new Rect(center.x - 140 + 100, center.y - 40, 100, 50), Manager.PhotonNetworkManager.PlayerName);
            GUI.Label(new Rect(center.x - 140, center.y - 20, 140, 50), "RoundTripTime: " + RoundTripTime);
            GUI.Label(new Rect(center.x, center.y - 20, 140, 50), "delay check " + MAX_DEPLY);
            return;
        }

        GUI.Label(new Rect(Screen.width / 2 - 120, 20, 100, 50), "PlayerID: " + Manager.PhotonNetworkManager.PlayerId);
        GUI.Label(new Rect(Screen.width / 2 - 120, 40, 100, 50), Manager.PhotonNetworkManager.PlayerName);

        GUI.Label(new Rect(Screen.width / 2 + 10, 20, 200, 50), Manager.PhotonNetworkManager.State.ToString());

        if (Manager.SceneManager.CurrentScene != Scene.Lobby && Manager.SceneManager.CurrentScene != Scene.PlayGame)
        {
            GUI.Label(new Rect(Screen.width / 2 + 10, 40, 200, 120), statusMsg);
        }
        switch (Manager.PhotonNetworkManager.State)
        {
            case ClientState.Disconnected:
                statusMsg = string.Empty;
                break;

            case ClientState.Joined:
                statusMsg = Manager.PhotonNetworkManager.CurrentRoom.Name;
                statusMsg = statusMsg + "\n" + Manager.PhotonNetworkManager.GameServerAddress;
                statusMsg = statusMsg + "\nNo of player :" + Manager.PhotonNetworkManager.CurrentRoom.Players.Count;
                foreach (var players in Manager.PhotonNetworkManager.CurrentRoom.Players)
                {
                    statusMsg += "\n" + players.Key + ") " + players.Value.Name;
                    if (Manager.PhotonNetworkManager.CurrentRoom.MasterClientId == players.Key)
                    {
                        statusMsg += "[M]";
                    }

                }

                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 1)
                {
                    clientReady = false;
                }
                break;
        }
    }
}
