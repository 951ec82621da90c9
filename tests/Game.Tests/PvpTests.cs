/*
 * These are end-to-end PvP tests. The game's own PhotonNetworkManager and managers run against
 * Peer, a second PhotonNetworkManager that the test drives by hand by sending custom events (a
 * code plus key/value pairs) and reading what arrives. Nothing moves unless it is pumped: the game
 * runs through Engine.Frame, Frames and RunFor, and a Peer only receives after Service. StartGame
 * resets services and lands on Title, where the game connects and hosts a room. InLobby, Meet,
 * FriendsRoom and Battle then lead the game through matchmaking, the lobby's ready, setup and
 * start handshakes, and battles where the host decides the client's summons, items, MP upgrades
 * and the result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;

// PvP over the Photon stand-in: the game on one side, and on the other a second client that the test drives as the other game would.
public class PvpTests : System.IDisposable
{
	// Each test here starts with a fresh Photon client and leaves none behind, nor a Facebook login or the Lobby's Facebook handlers.
	public void Dispose() { Game.FreshServices(); }

	// The other player's client: what it is sent arrives as the wire delivers it.
	class Peer
	{
		/// <summary>
		/// A separate PhotonNetworkManager, not Manager's, so each side keeps its own connection
		/// and room.
		/// </summary>
		public readonly PhotonNetworkManager Net = new PhotonNetworkManager();
		public readonly List<Hashtable> Got = new List<Hashtable>();

		public Peer()
		{
			// Every custom event's data is kept in arrival order; Last then reads the request or
			// response code stored inside the data.
			Net.CustomEventHandler += (code, evData) => Got.Add(evData);
			Net.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", "Guest");
			Service();
		}

		/// <summary>
		/// Tests call this after each step the game takes, and only then do its messages reach Got.
		/// </summary>
		public void Service() { Net.Service(); Net.Service(); }

		// The last event carrying this request or response code.
		public Hashtable Last(object code) { return Got.LastOrDefault(d => System.Convert.ToInt32(d[(int)ParamKeyBasic.EventCode]) == System.Convert.ToInt32(code)); }

		public void Send(object code, params object[] pairs)
		{
			Hashtable evData = new Hashtable { { ParamKeyBasic.EventCode, code } };
			// pairs alternates key and value. An odd count throws on pairs[i + 1], and a repeated
			// key, or EventCode given again, makes Add throw.
			for (int i = 0; i < pairs.Length; i += 2) evData.Add(pairs[i], pairs[i + 1]);
			// Every message goes as one CustomEvent, with the real request or response code
			// carried inside the data under EventCode.
			Net.RaiseEvent((byte)EventCode.CustomEvent, evData);
		}
	}

	// The game as it starts, then on the Title scene.
	PhotonNetworkManager StartGame()
	{
		// Resetting here as well as in Dispose means a test never starts with a client left over
		// from another.
		Dispose();
		Game.Start();
		Game.Load("Title", "MessagePopup");
		// Three frames are enough for the game to be joined as host of its own room, as the first
		// test checks.
		Engine.Frames(3);
		return Manager.PhotonNetworkManager;
	}

	// The scenes the game loads itself, holding what these jobs need (Loading moves on; Lobby as the scene holds it).
	static void BuildScenes()
	{
		// Game.Levels is called for its effect on loading; its list is not kept here.
		Game.Levels();
		Engine.LevelLoaded += level => {
			// Only Lobby is filled in: its prefab plus a PopupRoot preloading LobbyPopup and
			// MessagePopup, built again at each load so every visit gets its own.
			if (level != "Lobby") return;
			Object.Instantiate(Resources.Load("Scenes/Lobby", typeof(GameObject)));
			PopupRoot root = new GameObject(PopupManager.POPUP_ROOT_NAME).AddComponent<PopupRoot>();
			// A prefab that is not found becomes null, and GetComponent then throws.
			root.preloadPopupList = new[] { "LobbyPopup", "MessagePopup" }.Select(p => ((GameObject)Resources.Load(PopupManager.POPUP_RESOURCE_PATH + p, typeof(GameObject))).GetComponent<PopupController>()).ToArray();
		};
	}

	// The game goes to a scene as it does, through the Loading scene.
	static void GoTo(Scene scene)
	{
		Manager.SceneManager.LoadSceneWithLoadingScreen(scene);
		// Two seconds cover the fade, Loading and the target's load, as in the navigation tests.
		Engine.RunFor(2f);
	}

	static T Find<T>() where T : Component { return Object.FindObjectOfType(typeof(T)) as T; }

	// Whether the popup of this type shows the text of this key.
	static bool Shows(PopupType type, string key)
	{
		PopupController popup = Manager.PopupManager.GetPopupByType(type);
		// Labels are compared with the key's text in the current language. The result is false
		// when no popup of that type is open.
		return popup != null && popup.GetComponentsInChildren<UILabel>().Any(l => l.text == Localization.instance.Get(key));
	}

	// A button of the popup showing, pressed once its opening animation is over.
	static void Press<T>(PopupType type) where T : Component
	{
		Engine.RunFor(0.5f);
		// The first T in the popup's children is tapped, for example PopupCancel in the message
		// popup.
		Engine.Tap(Manager.PopupManager.GetPopupByType(type).GetComponentInChildren<T>().gameObject);
		Engine.RunFor(0.5f);
	}

	[Fact]
	public void TheGameHostsARoomAndAsksWhenAPlayerJoins()
	{
		PhotonNetworkManager host = StartGame();
		Assert.Equal(ClientState.Joined, host.State);
		Assert.True(host.IsHost());
		// The room name is the device id plus a three-digit counter, 000 for the first room;
		// hosting again takes 001.
		Assert.Equal(SystemInfo.deviceUniqueIdentifier + "000", host.CurrentRoom.Name);
		Assert.Equal(2, host.CurrentRoom.MaxPlayers);
		Assert.Equal("Hero1", host.CurrentRoom.CustomProperties["SelectedHero"]);

		Peer guest = new Peer();
		// The guest sees the room in its list with HostPlayer "Player" before it joins.
		Assert.Equal("Player", guest.Net.Rooms[host.CurrentRoom.Name].CustomProperties["HostPlayer"]);
		// The random join asks only for rooms with AllowJoin true and 2 players, so it lands in
		// the game's room.
		guest.Net.JoinRandomRoom(new Hashtable { { "AllowJoin", true } }, 2);
		guest.Service();
		Engine.Frames(2);
		Assert.True(Shows(PopupType.Massage, "txt_ReadyForChallenge"));

		// No: the other player is told, as the wire carries it
		Press<PopupCancel>(PopupType.Massage);
		guest.Service();
		Hashtable told = guest.Last(CustomRequest.SendRejectPVP);
		Assert.Equal(true, told[(int)ParamKeyLobby.RejectPVPAlert]);
	}

	[Fact]
	public void ASlowLinkLeavesTheRoomAndHostingAgainTakesTheNextName()
	{
		PhotonNetworkManager host = StartGame();
		string first = host.CurrentRoom.Name;
		Peer guest = new Peer();
		guest.Net.JoinRoom(first);
		guest.Service();

		// With MAX_DEPLY at -1 the measured delay counts as too slow, and the game leaves its room
		// but stays in the lobby.
		Manager.NetworkEventManager.MAX_DEPLY = -1;
		Engine.Frames(3);
		Assert.Null(host.CurrentRoom);
		Assert.Equal(ClientState.JoinedLobby, host.State);

		// With the limit back at 600, hosting again creates a room.
		Manager.NetworkEventManager.MAX_DEPLY = 600;
		Manager.NetworkEventManager.CreateRoom();
		Engine.Frames(2);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier + "001", host.CurrentRoom.Name);
		// The guest stayed in the first room and, alone there, is now its host.
		Assert.True(guest.Net.IsHost());
	}

	[Fact]
	public void AutoLoginOffDisconnectsAndOnHostsAgain()
	{
		PhotonNetworkManager host = StartGame();
		Manager.UserProfileManager.PVPAutoLogin = false;
		Manager.NetworkEventManager.AutoLoginChange();
		Engine.Frames(3);
		// Turning auto-login off disconnects fully, not just to the lobby.
		Assert.Equal(ClientState.Disconnected, host.State);

		Manager.UserProfileManager.PVPAutoLogin = true;
		Manager.NetworkEventManager.AutoLoginChange();
		Engine.Frames(3);
		Assert.True(host.IsHost());
	}

	[Fact]
	public void PvpEnergyGrowsOneAPieceOfTimeUpToNinetyAndRoomsAreClosedBelowThirty()
	{
		PhotonNetworkManager host = StartGame();
		EnergyBar bar = new GameObject("EnergyBar").AddComponent<EnergyBar>();
		Manager.UserProfileManager.PvpPoint = 10;
		PlayerPrefs.SetString(UserProfileManager.KEY_LASTPVPTIME, System.DateTime.Now.AddSeconds(-65).ToString());
		Engine.Frame();
		// 65 s at one point per 30 s adds two points, 10 to 12, with 5 s left over; the bar fills
		// 12 of 90.
		Assert.Equal(12f, Manager.UserProfileManager.PvpPoint);
		Assert.Equal(12f / 90f, bar.GetComponentInChildren<UIFilledSprite>().fillAmount);
		Assert.StartsWith("8:5", bar.GetComponentInChildren<UILabel>().text);	// 18 points to the next 30, 5 s of the next point gone

		Peer guest = new Peer();
		guest.Net.JoinRandomRoom(new Hashtable { { "AllowJoin", true } }, 2);
		guest.Service();
		// At 12 points the game's room is closed to joins, so the guest's random join finds no
		// room.
		Assert.Null(guest.Net.CurrentRoom);

		Manager.UserProfileManager.PvpPoint = 88;
		PlayerPrefs.SetString(UserProfileManager.KEY_LASTPVPTIME, System.DateTime.Now.AddSeconds(-600).ToString());
		Engine.Frames(2);
		// 600 s would add 20 points, but the count stops at 90. At 30 or more the room opens
		// again, and at the maximum the timer label is blank.
		Assert.Equal(90f, Manager.UserProfileManager.PvpPoint);
		Assert.Equal(true, host.CurrentRoom.CustomProperties["AllowJoin"]);
		Assert.Equal(" ", bar.GetComponentInChildren<UILabel>().text);

		// The time kept under one device language is read under another in the next session
		System.Globalization.CultureInfo language = System.Globalization.CultureInfo.CurrentCulture;
		// The frame under ko-KR stores the time in that culture's date format before the culture
		// is restored.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ko-KR");
		Engine.Frame();
		System.Globalization.CultureInfo.CurrentCulture = language;
		// Dropping to 10 points puts the count below the maximum again for the checked frame,
		// which must log no error.
		Manager.UserProfileManager.PvpPoint = 10;
		Engine.Log.Clear();
		Engine.Frame();
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Error:"));
	}

	// The game in the Lobby scene, come from the Title as it goes there.
	PhotonNetworkManager InLobby()
	{
		PhotonNetworkManager host = StartGame();
		BuildScenes();
		GoTo(Scene.Lobby);
		return host;
	}

	// Random match: the game finds no room and hosts one; the other player joins it and says it is ready.
	static Peer Meet(PVPProfile guestProfile)
	{
		// With no room to join, tapping random match makes the game host with Priority 1, so the
		// guest's join filtered on Priority 1 lands in it.
		Engine.Tap(Find<RandomMatchButton>().gameObject);
		Engine.Frames(3);
		Peer guest = new Peer();
		guest.Net.JoinRandomRoom(new Hashtable { { "AllowJoin", true }, { "Priority", 1 } }, 2);
		guest.Service();
		// The ready carries ReturnBool and StartGameState as false, together with the guest's
		// profile; the host answers with a ClientReady.
		guest.Send(CustomRequest.SendReady, ParamKeyLobby.ReturnBool, false, ParamKeyLobby.StartGameState, false, ParamKeyLobby.PVPProfile, guestProfile);
		Engine.Frames(2);
		guest.Service();
		return guest;
	}

	[Fact]
	public void TwoPlayersMeetByRandomMatchExchangeProfilesAndTheHostStartsThem()
	{
		PhotonNetworkManager host = InLobby();
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Null(host.CurrentRoom);

		// No room to join: after the retries with lower priority the game hosts one with priority 1
		PVPProfile guestProfile = new PVPProfile(true, true) { HeroKey = "Hero2", PlayerName = "Guest" };
		Peer guest = Meet(guestProfile);
		Assert.Equal(1, host.CurrentRoom.CustomProperties["Priority"]);
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.Lobby));
		// The profile the peer sent is kept as EnemyProfile exactly as received, so Same holds.
		Assert.Same(guestProfile, Manager.UserProfileManager.EnemyProfile);
		Hashtable ready = guest.Last(CustomResponse.ClientReady);
		Assert.Equal(true, ready[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("Hero1", ((PVPProfile)ready[(int)ParamKeyLobby.PVPProfile]).HeroKey);
		// The guest's name is shown in a label in the lobby.
		Assert.Contains(Object.FindObjectsOfType(typeof(UILabel)), l => ((UILabel)l).text == "Guest");

		// Start: both go to set up their armies
		Engine.Tap(Find<StartButton>().gameObject);
		// Start begins the load of SelectionMenu, whose level is named SelectMenu.
		GoTo(Scene.SelectionMenu);
		Assert.Equal("SelectMenu", Application.loadedLevelName);
		guest.Service();
		// Reaching set-up sends SendStartSetup to the guest.
		Assert.NotNull(guest.Last(CustomRequest.SendStartSetup));

		// The host's army is set (as SelectionController finishes) and the guest's follows
		Manager.SceneManager.OnClickContinue();
		Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
		Engine.RunFor(2f);
		guest.Service();
		Assert.NotNull(guest.Last(CustomRequest.PVPProfile));
		guest.Send(CustomResponse.StartSetup, ParamKeyLobby.ReturnBool, true);
		Engine.Frames(2);
		// The guest's StartSetup true moves its state to WaitingStartGame.
		Assert.Equal(StartGameState.WaitingStartGame, Manager.NetworkEventManager.ClientStartState);

		// Start again: the guest agrees and the match begins, 30 energy each
		Engine.Tap(Find<StartButton>().gameObject);
		guest.Service();
		// The second Start asks the guest with SendStartGame, and its StartGame true lets the
		// match load.
		Assert.NotNull(guest.Last(CustomRequest.SendStartGame));
		guest.Send(CustomResponse.StartGame, ParamKeyLobby.ReturnBool, true);
		Engine.Frame();
		Engine.RunFor(2f);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(60f, Manager.UserProfileManager.PvpPoint);
	}

	// The game logged in to Facebook and in the Lobby, where a friend who plays hosts a room.
	Peer FriendsRoom()
	{
		StartGame();
		FacebookAndroid.TestAccessToken = "token";
		// TestAccessToken and TestAnswers make the Facebook calls return these results: the player
		// named Me and one friend with uid 42.
		FacebookAndroid.TestAnswers["me"] = new Hashtable { { "id", "7" }, { "name", "Me" } };
		FacebookAndroid.TestAnswers["fql.query"] = new ArrayList { new Hashtable { { "uid", 42d }, { "name", "Friend" }, { "pic_square", "" } } };
		Manager.FacebookWrapper.LoginWithRequestedPermissions(new string[0]);
		BuildScenes();
		GoTo(Scene.Lobby);
		Peer friend = new Peer();
		string[] listed = { "HostPlayer", "AllowJoin", "HostPlayerID" };
		// The room's HostPlayerID is the friend's uid 42, and listed puts these properties in the
		// room list the game reads.
		friend.Net.CreateRoom("friends", true, true, 2, new Hashtable { { "AllowJoin", true }, { "HostPlayer", "Friend" }, { "HostPlayerID", "42" } }, listed);
		friend.Service();
		Engine.Frames(2);
		return friend;
	}

	[Fact]
	public void AGuestJoinsAFriendsRoomAndFollowsTheHostIntoTheMatch()
	{
		Peer friend = FriendsRoom();
		PhotonNetworkManager game = Manager.PhotonNetworkManager;
		Engine.Tap(Find<JoinButton>().gameObject);
		Engine.Frames(2);
		friend.Service();
		Assert.Equal("friends", game.CurrentRoom.Name);
		Assert.False(game.IsHost());
		Hashtable ready = friend.Last(CustomRequest.SendReady);
		// Joining sends the host a SendReady carrying the game's profile under the Facebook name
		// Me.
		Assert.Equal("Me", ((PVPProfile)ready[(int)ParamKeyLobby.PVPProfile]).PlayerName);

		PVPProfile friendProfile = new PVPProfile(true, true) { HeroKey = "Hero3", PlayerName = "Friend" };
		// The friend's ClientReady, with InLobby true, sets the enemy profile and marks the client
		// ready.
		friend.Send(CustomResponse.ClientReady, ParamKeyLobby.ReturnBool, true, ParamKeyLobby.InLobby, true, ParamKeyLobby.PVPProfile, friendProfile);
		Engine.Frames(2);
		Assert.Same(friendProfile, Manager.UserProfileManager.EnemyProfile);
		Assert.True(Manager.NetworkEventManager.ClientReady);

		// The host starts the set-up; the guest's army is set and it says so back in the Lobby
		friend.Send(CustomRequest.SendStartSetup, ParamKeyLobby.ReturnBool, false);
		Engine.Frame();
		Engine.RunFor(2f);
		Assert.Equal("SelectMenu", Application.loadedLevelName);
		Manager.SceneManager.OnClickContinue();
		Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
		Engine.RunFor(2f);
		friend.Service();
		Assert.Equal(true, friend.Last(CustomResponse.StartSetup)[(int)ParamKeyLobby.ReturnBool]);

		// The host's SendStartGame takes the game into the battle, and it answers StartGame true.
		friend.Send(CustomRequest.SendStartGame, ParamKeyLobby.ReturnBool, false);
		Engine.Frame();
		Engine.RunFor(2f);
		friend.Service();
		Assert.Equal(true, friend.Last(CustomResponse.StartGame)[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(60f, Manager.UserProfileManager.PvpPoint);
	}

	[Fact]
	public void AFriendsRoomFilledMeanwhileFailsTheJoinAndTheGameConnectsAgain()
	{
		Peer friend = FriendsRoom();
		PhotonNetworkManager game = Manager.PhotonNetworkManager;
		Peer other = new Peer();
		// A third client fills the two-player room first, so the game's join fails.
		other.Net.JoinRoom("friends");
		other.Service();
		Engine.Tap(Find<JoinButton>().gameObject);
		Engine.RunFor(1f);
		Assert.Null(game.CurrentRoom);
		Assert.False(Shows(PopupType.Lobby, "txt_JoinFriendsGame"));
		// After the failed join the game is back in the lobby, with the Lobby shown and no
		// join-friends message.
		Assert.Equal(ClientState.JoinedLobby, game.State);
		Assert.True(Find<Lobby>().showLobby);
	}

	[Fact]
	public void NoOpponentInTimeBringsAFakeOneAndItsMatchCostsThirty()
	{
		PhotonNetworkManager host = InLobby();
		Engine.Tap(Find<RandomMatchButton>().gameObject);
		Engine.Frames(3);
		Assert.True(Shows(PopupType.Lobby, "txt_JoinGame"));
		// After 61 s with no opponent the lobby popup closes and a fake opponent named Player is
		// made in FakePVP mode.
		Engine.RunFor(61f);
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.Lobby));
		Assert.Equal(GamePlayMode.FakePVP, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		Assert.Equal("Player", Manager.UserProfileManager.EnemyProfile.PlayerName);

		Engine.Tap(Find<StartButton>().gameObject);
		GoTo(Scene.SelectionMenu);
		Assert.Equal("SelectMenu", Application.loadedLevelName);
		// Both start states are set by hand, because there is no other client to report them.
		Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
		Manager.NetworkEventManager.ClientStartState = StartGameState.WaitingStartGame;
		Manager.SceneManager.OnClickContinue();
		Engine.RunFor(2f);
		Engine.Tap(Find<StartButton>().gameObject);
		Engine.RunFor(2f);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(60f, Manager.UserProfileManager.PvpPoint);
	}

	// The two players' battle: the game in the room with the other player, its army set, GameCore holding DataSyncManager for the host.
	Peer Battle(bool gameHosts)
	{
		Peer other;
		// When the game hosts, it does so on Title and the other joins its room. Otherwise the
		// other hosts with Priority 1, and the game's random match in the Lobby joins it.
		if (gameHosts)
		{
			PhotonNetworkManager game = StartGame();
			other = new Peer();
			other.Net.JoinRoom(game.CurrentRoom.Name);
		}
		else
		{
			InLobby();
			other = new Peer();
			other.Net.CreateRoom("other", true, true, 2, new Hashtable { { "AllowJoin", true }, { "Priority", 1 } }, new[] { "AllowJoin", "Priority" });
			other.Service();
			Engine.Tap(Find<RandomMatchButton>().gameObject);
		}
		other.Service();
		Engine.Frames(2);
		other.Service();
		Fight(GamePlayMode.PVP);
		// DataSyncManager is added disabled, so it is present on GameCore without Unity calling
		// its per-frame updates.
		InGame.Core.AddComponent<DataSyncManager>().enabled = false;
		return other;
	}

	// The player's army is set (G01 and G02) and the battle scene loads in this mode, with an opponent made as the game makes a fake one.
	static void Fight(GamePlayMode mode)
	{
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Manager.UserProfileManager.isPassedTutorial = true;
		profile.SelectedArmy = new List<string> { "G01", "G02" };
		// Slots 2 and 3 hold G01 and G02, so summon index 2 stands for G01 in these battles.
		profile.SelectedSummonArmy = new List<string> { "Lock", "Lock", "G01", "G02", "Lock", "Lock" };
		profile.GameMode = mode;
		Manager.UserProfileManager.ReloadPVPProfile();
		// The opponent is a default PVPProfile(true, true), set after the player's PvP profile is
		// reloaded.
		Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
		InGame.Load("ResultPopup");
	}

	[Fact]
	public void TheHostDecidesTheClientsSummonsAndTheResultAndSyncsTheBattle()
	{
		Peer client = Battle(true);
		// 3.5 s lets the battle reach the point where the host asks StartGameReady.
		Engine.RunFor(3.5f);
		client.Service();
		Assert.NotNull(client.Last(CustomRequest.StartGameReady));
		client.Send(CustomResponse.StartGameReady);
		Engine.Frames(5);
		Assert.Equal("InGame", InGame.Fsm.ActiveStateName);

		// The client asks for its third summon (G01): the host spawns it on its enemy side and says where
		client.Send(CustomRequest.SummonUnit, ParamKeySummonEvent.AllowSummon, true, ParamKeySummonEvent.SummonIndex, 2, ParamKeySummonEvent.CoolDownTimerIndex, 2,
			ParamKeySummonEvent.UnitOwner, UnitOwner.Player, ParamKeySummonEvent.SummonPosition, Vector3.zero);
		Engine.Frames(2);
		string summoned = InGame.Units.UnitCounter.EnemySpawnList.Keys.Single(k => k.EndsWith("_G01"));
		// Got is cleared, so Last finds only the answer and the snapshot that follow.
		client.Got.Clear();
		Engine.RunFor(0.2f);
		client.Service();
		Hashtable answer = client.Last(CustomResponse.SummonUnit);
		Assert.Equal(true, answer[(int)ParamKeySummonEvent.AllowSummon]);
		Assert.Equal(GameObject.Find("Unit/Enemy/" + summoned).transform.position, answer[(int)ParamKeySummonEvent.SummonPosition]);
		GameDataDTO snapshot = (GameDataDTO)client.Last(CustomRequest.DataSync)[(int)ParamKeyDataSync.GameData];
		Assert.True(snapshot.EnemyUnitInfo.ContainsKey(summoned));
		Assert.Equal(Manager.UserProfileManager.EnemyProfile.MpData.CurrentMP, snapshot.MPData.CurrentMP, 1);
		// The snapshot's MP matches the host's copy of the client's MP and lies between 10 and 20.
		Assert.InRange(snapshot.MPData.CurrentMP, 10f, 20f);

		// The client's hero falls: the host wins and tells the client it lost
		InGame.Units.SummonedEnemyHero.DealDamage(100000f);
		Engine.RunFor(1.2f);
		client.Service();
		Assert.Equal(PlayerWinLose.Win, InGame.Level.PlayerWinLose);
		Assert.Equal(1, Manager.UserProfileManager.PVPRecordWin);
		Hashtable end = client.Last(CustomRequest.GameEnd);
		// GameEnd keys are read as byte, while the other events here use int keys.
		Assert.Equal((int)PlayerWinLose.Lose, end[(byte)ParamKeyGameEnd.PlayerWinLose]);
		// The award is whatever UnitCounter works out for the Enemy side.
		Assert.Equal(InGame.Units.UnitCounter.CalculatePVPAward(UnitOwner.Enemy), end[(byte)ParamKeyGameEnd.PVPAwardPoint]);

		// The result confirmed and the battle's scene gone, the other player leaving reaches no ended battle
		InGame.ConfirmResult();
		Engine.Log.Clear();
		client.Net.LeaveRoom();
		client.Service();
		Engine.Frames(2);
		// No GameCore log line appears after the leave: the ended battle does not react to the
		// disconnect.
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("****** GameCore"));
	}

	[Fact]
	public void TheClientSummonsThroughTheHostAndAppliesItsSnapshotsAndResult()
	{
		Peer host = Battle(false);
		Engine.RunFor(3.5f);
		host.Send(CustomRequest.StartGameReady);
		Engine.Frames(5);
		host.Service();
		// Here the game is the client and answers the host's StartGameReady.
		Assert.NotNull(host.Last(CustomResponse.StartGameReady));
		Assert.Equal("InGame", InGame.Fsm.ActiveStateName);

		// A summon button asks the host; the unit comes when the host allows it
		Engine.Tap(GameObject.Find("SummonControl/Summon0"));
		Engine.Frame();
		host.Service();
		Hashtable asked = host.Last(CustomRequest.SummonUnit);
		// Summon0 asks for index 2, the first slot in Fight's list that is not Lock.
		Assert.Equal(2, asked[(int)ParamKeySummonEvent.SummonIndex]);
		// No unit appears yet; the client waits for the host's answer.
		Assert.DoesNotContain(InGame.Units.UnitCounter.PlayerSpawnList.Keys, k => k.EndsWith("_G01"));
		host.Send(CustomResponse.SummonUnit, ParamKeySummonEvent.AllowSummon, true, ParamKeySummonEvent.SummonIndex, 2, ParamKeySummonEvent.CoolDownTimerIndex, 2,
			ParamKeySummonEvent.UnitOwner, UnitOwner.Player, ParamKeySummonEvent.SummonPosition, new Vector3(20, 0, 0));
		Engine.Frame();
		string summoned = InGame.Units.UnitCounter.PlayerSpawnList.Keys.Single(k => k.EndsWith("_G01"));

		// The host's snapshot sets this side's units and MP
		UnitInfo info = new UnitInfo { Life = 5, PositionX = 20 };
		// The host's EnemyUnitInfo holds this side's units, keyed by the same spawn name. Life 5
		// sets that unit's Hp, and MPData sets PlayerMP to 33.
		host.Send(CustomRequest.DataSync, ParamKeyDataSync.GameData, new GameDataDTO { EnemyUnitInfo = new Hashtable { { summoned, info } }, MPData = new MPData { CurrentMP = 33, Capacity = 50, GenMPRate = 1 } });
		Engine.Frame();
		Assert.Equal(5f, InGame.Units.UnitCounter.PlayerSpawnList[summoned].Hp);
		// The range allows for MP that grows in the frame after the value is applied.
		Assert.InRange(MPGenerator.PlayerMP, 33f, 33.1f);

		// The host says this side lost
		host.Send(CustomRequest.GameEnd, ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Lose, ParamKeyGameEnd.PVPAwardPoint, 3);
		Engine.Frame();
		Assert.Equal(PlayerWinLose.Lose, InGame.Level.PlayerWinLose);
		Assert.Equal(3, InGame.Level.PvpAwardPoint);
		// The loss takes this side's award point of 3 from the message and records one PvP loss.
		Assert.Equal(1, Manager.UserProfileManager.PVPRecordLose);

		// The battle over, a late answer to a summon brings no unit
		Engine.RunFor(2f);
		Assert.Equal("EndGameResult", InGame.Fsm.ActiveStateName);
		int units = InGame.Units.UnitCounter.PlayerSpawnList.Count;
		host.Send(CustomResponse.SummonUnit, ParamKeySummonEvent.AllowSummon, true, ParamKeySummonEvent.SummonIndex, 2, ParamKeySummonEvent.CoolDownTimerIndex, 2,
			ParamKeySummonEvent.UnitOwner, UnitOwner.Player, ParamKeySummonEvent.SummonPosition, new Vector3(20, 0, 0));
		Engine.Frame();
		// The unit count is unchanged: the late answer is ignored once EndGameResult is active.
		Assert.Equal(units, InGame.Units.UnitCounter.PlayerSpawnList.Count);
	}

	[Fact]
	public void AFakeOpponentSummonsOnItsOwnMPAndTimeUpIsADraw()
	{
		StartGame();
		Fight(GamePlayMode.FakePVP);
		PVPProfile fake = Manager.UserProfileManager.EnemyProfile;
		Engine.RunFor(3.5f);
		Assert.Equal("InGame", InGame.Fsm.ActiveStateName);
		Assert.Equal(new[] { "G01", "G02", "G03", "G04" }, fake.SelectedSummonArmy);
		Assert.Same(InGame.Units.SummonedEnemyHero, InGame.Unit("Unit/Enemy/Hero_" + fake.HeroKey));

		// Its strongest unit (G04) comes as soon as its MP reaches that unit's 30
		Assert.DoesNotContain(InGame.Units.UnitCounter.EnemySpawnList.Keys, k => k.StartsWith("Summon_"));
		MPData mp = fake.MpData;
		// The changed MPData is assigned back through the property, so the fake's logic sees it.
		mp.CurrentMP = 30;
		fake.MpData = mp;
		Engine.Frame();
		Assert.Single(InGame.Units.UnitCounter.EnemySpawnList.Keys, k => k.EndsWith("_G04"));
		// G04's 30 is taken, leaving between 0 and 1 after a frame's growth.
		Assert.InRange(fake.MpData.CurrentMP, 0f, 1f);

		// Every 4 to 6 s it summons one of its army at random, as its MP and that unit's cooldown allow
		mp.CurrentMP = 50;
		fake.MpData = mp;
		// A fixed Random.seed makes the random picks repeat, and with it 6.5 s brings two summons,
		// one of them G03.
		Random.seed = 3;
		Engine.RunFor(6.5f);
		string[] summoned = InGame.Units.UnitCounter.EnemySpawnList.Keys.Where(k => k.StartsWith("Summon_")).ToArray();
		Assert.Equal(2, summoned.Length);
		Assert.Contains(summoned, k => k.EndsWith("_G03"));
		Assert.InRange(fake.MpData.CurrentMP, 30f, 40f);

		GameTimer timer = GameObject.Find("Timer").GetComponent<GameTimer>();
		// Setting TimeLimit to the elapsed time makes time run out at once. A draw records neither
		// a win nor a loss.
		timer.TimeLimit = timer.EllapsedTime;
		Engine.Frames(2);
		Assert.Equal(PlayerWinLose.Draw, InGame.Level.PlayerWinLose);
		Assert.Equal(0, Manager.UserProfileManager.PVPRecordWin + Manager.UserProfileManager.PVPRecordLose);
	}

	[Fact]
	public void TheFakeHeroComesOnUntilAUnitIsInItsSightInsideTheMapThenGoesBack()
	{
		StartGame();
		Fight(GamePlayMode.FakePVP);
		Engine.RunFor(3.5f);
		Hero fake = InGame.Units.SummonedEnemyHero;
		HutongGames.PlayMaker.Fsm graph = fake.Fsm.Fsm;
		// A PlayMaker graph is built by hand: a Check state running CheckFakeHeroTarget, which
		// sends FORWARD or BACKWARD, and empty Forward and Backward states reached by global
		// transitions. Firing CHECK shows which way it decides.
		HutongGames.PlayMaker.Actions.CheckFakeHeroTarget check = graph.AddState("Check").AddAction<HutongGames.PlayMaker.Actions.CheckFakeHeroTarget>();
		check.root = new HutongGames.PlayMaker.FsmOwnerDefault { GameObject = fake.transform.parent.gameObject };
		check.gameObject = new HutongGames.PlayMaker.FsmOwnerDefault { GameObject = fake.gameObject };
		check.visionObject = new HutongGames.PlayMaker.FsmOwnerDefault { GameObject = fake.GetComponentInChildren<Vision>().gameObject };
		check.goForwardEvent = new HutongGames.PlayMaker.FsmEvent("FORWARD");
		check.goBackwardEvent = new HutongGames.PlayMaker.FsmEvent("BACKWARD");
		graph.AddState("Forward");
		graph.AddState("Backward");
		graph.AddGlobalTransition("CHECK", "Check");
		graph.AddGlobalTransition("FORWARD", "Forward");
		graph.AddGlobalTransition("BACKWARD", "Backward");
		// The hero's parent is moved to x 15 inside the map, with nothing in sight, so the check
		// sends Forward.
		fake.transform.parent.position = new Vector3(15, 0, 1);
		Engine.Frames(2);
		graph.Event("CHECK");
		Engine.Frames(2);
		Assert.Equal("Forward", graph.ActiveStateName);

		Transform unit = InGame.Units.UnitSpawn("G01").transform;
		// A G01 unit placed on the hero comes into its Vision, so the check sends Backward.
		unit.position = fake.transform.parent.position;
		Engine.Frames(2);
		graph.Event("CHECK");
		Engine.Frames(2);
		Assert.Equal("Backward", graph.ActiveStateName);

		// The unit leaves while the vision is off; a collider with no body comes into sight
		Vision vision = fake.GetComponentInChildren<Vision>();
		vision.enabled = false;
		unit.position = new Vector3(0, 0, 1);
		Engine.Frames(2);
		vision.enabled = true;
		GameObject rock = new GameObject("Rock", typeof(BoxCollider));
		// The rock is on the AllyBody layer but is no unit, and the check goes Forward again
		// without logging an exception.
		rock.layer = (int)CustomLayer.AllyBody;
		rock.transform.position = fake.transform.parent.position - new Vector3(4, 0, 0);
		graph.Event("CHECK");
		Engine.Frames(2);
		Assert.Equal("Forward", graph.ActiveStateName);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void AnOpponentLeavingMidBattleEndsItAsADraw()
	{
		Peer client = Battle(true);
		Engine.RunFor(3.5f);
		client.Send(CustomResponse.StartGameReady);
		Engine.Frames(2);
		client.Net.LeaveRoom();
		client.Service();
		Engine.Frames(2);
		Assert.Equal(PlayerWinLose.Draw, InGame.Level.PlayerWinLose);
		// The FSM's playerDisconnect variable holds DisconnectState.Opponent, and the draw records
		// no win or loss.
		Assert.Equal((int)DisconnectState.Opponent, InGame.Fsm.FsmVariables.GetFsmInt("playerDisconnect").Value);
		Assert.Equal(0, Manager.UserProfileManager.PVPRecordWin + Manager.UserProfileManager.PVPRecordLose);
	}

	[Fact]
	public void TheHostRefusesASummonOutOfRangeOrBeyondTheClientsMPAndAnswersItsMPUpgrade()
	{
		Peer client = Battle(true);
		Engine.RunFor(3.5f);
		client.Send(CustomResponse.StartGameReady);
		Engine.Frames(2);
		PVPProfile clientProfile = Manager.UserProfileManager.EnemyProfile;
		// summon[3] holds the SummonIndex value, so only the index changes between sends. Index 9
		// is refused.
		object[] summon = { ParamKeySummonEvent.AllowSummon, true, ParamKeySummonEvent.SummonIndex, 9, ParamKeySummonEvent.CoolDownTimerIndex, 2, ParamKeySummonEvent.UnitOwner, UnitOwner.Player, ParamKeySummonEvent.SummonPosition, Vector3.zero };
		client.Send(CustomRequest.SummonUnit, summon);
		Engine.Frame();
		client.Service();
		Assert.Equal(false, client.Last(CustomResponse.SummonUnit)[(int)ParamKeySummonEvent.AllowSummon]);

		// G04 costs 30 and the client has about 20
		summon[3] = 5;
		client.Got.Clear();
		client.Send(CustomRequest.SummonUnit, summon);
		Engine.Frame();
		client.Service();
		Assert.Equal(false, client.Last(CustomResponse.SummonUnit)[(int)ParamKeySummonEvent.AllowSummon]);
		// A refused summon spawns nothing on the host.
		Assert.DoesNotContain(InGame.Units.UnitCounter.EnemySpawnList.Keys, k => k.StartsWith("Summon_"));

		// An MP upgrade the client cannot afford fails; one it can takes the MP and raises its level
		client.Send(CustomRequest.UpgradeMP, ParamKeyUpgradeMP.IsHostUpgrade, false);
		Engine.Frame();
		client.Service();
		Assert.Equal(false, client.Last(CustomResponse.UpgradeMP)[(int)ParamKeyUpgradeMP.UpgradeSuccess]);
		// With 50 MP the second upgrade succeeds. The answer carries the new MPData at level 1,
		// and the host's copy matches it.
		MPData grown = clientProfile.MpData;
		grown.CurrentMP = 50;
		clientProfile.MpData = grown;
		Engine.Frame();
		client.Got.Clear();
		client.Send(CustomRequest.UpgradeMP, ParamKeyUpgradeMP.IsHostUpgrade, false);
		Engine.Frame();
		client.Service();
		Hashtable upgraded = client.Last(CustomResponse.UpgradeMP);
		Assert.Equal(true, upgraded[(int)ParamKeyUpgradeMP.UpgradeSuccess]);
		Assert.Equal(1, ((MPData)upgraded[(int)ParamKeyUpgradeMP.MPData]).CurrentMPLevel);
		Assert.Equal(1, clientProfile.MpData.CurrentMPLevel);
	}

	[Fact]
	public void TheHostMovesCastsAndUsesItemsForTheClient()
	{
		Peer client = Battle(true);
		PVPProfile clientProfile = Manager.UserProfileManager.EnemyProfile;
		// The client's hero is given its first SP at level 1 before the battle starts, so SPIndex
		// 0 names that SP.
		string sp = Manager.SpConfig.GetHeroSPList(clientProfile.HeroKey)[0].Key;
		clientProfile.SelectedSP = new List<string> { sp };
		clientProfile.SelectedSPLevel = new Dictionary<string, int> { { sp, 1 } };
		Engine.RunFor(3.5f);
		client.Send(CustomResponse.StartGameReady);
		Engine.Frames(2);

		client.Send(CustomRequest.SpecialAttack, ParamKeyBasic.Sender, EventSender.Client, ParamKeySPAttack.SPIndex, 0, ParamKeySPAttack.Position, Vector3.zero);
		Engine.Frame();
		client.Service();
		Hashtable cast = client.Last(CustomResponse.SpecialAttack);
		Assert.Equal((int)EventSender.Host, cast[(int)ParamKeyBasic.Sender]);
		// The answer comes from the host and places the cast at the client's hero, not at the
		// position in the request.
		Assert.Equal(InGame.Units.SummonedEnemyHero.transform.position, cast[(int)ParamKeySPAttack.Position]);

		// The client's hero moves: the host puts it there, seen from its own side
		client.Send(CustomRequest.HeroMove, (byte)ParamKeyHeroMove.Direction, Character.Direction.Right, (byte)ParamKeyHeroMove.Position, new Vector3(5, 0, 1));
		Engine.Frame();
		Assert.Equal(new Vector3(25, 0, 1), InGame.Units.SummonedEnemyHero.transform.parent.position);
		Assert.Equal(Character.Direction.Right, InGame.Units.SummonedEnemyHero.MoveDirection);

		// The client's heal item heals its hero here; the host's own count of that item stays
		Hero clientHero = InGame.Units.SummonedEnemyHero;
		clientHero.Hp = 100;
		client.Send(CustomRequest.UseItem, ParamKeyBasic.Sender, EventSender.Client, ParamKeyUseItem.ItemKey, "CI01");
		Engine.Frame();
		client.Service();
		Hashtable used = client.Last(CustomResponse.UseItem);
		Assert.Equal(true, used[(int)ParamKeyUseItem.ValidToUse]);
		Assert.Equal((int)EventSender.Host, used[(int)ParamKeyBasic.Sender]);
		Assert.True(clientHero.Hp > 100);
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI01"]);

		// Once the battle has ended and its item state is left, an item request goes unanswered
		clientHero.DealDamage(100000f);
		// 2.5 s after the killing blow the battle reaches EndGameResult.
		Engine.RunFor(2.5f);
		Assert.Equal("EndGameResult", InGame.Fsm.ActiveStateName);
		client.Got.Clear();
		client.Send(CustomRequest.UseItem, ParamKeyBasic.Sender, EventSender.Client, ParamKeyUseItem.ItemKey, "CI01");
		Engine.Frame();
		client.Service();
		// No UseItem answer arrives at all, not even a refusal.
		Assert.Null(client.Last(CustomResponse.UseItem));
	}

	[Fact]
	public void AGuestToldNoByTheHostGetsAFakeOpponent()
	{
		PhotonNetworkManager game = InLobby();
		Peer host = new Peer();
		host.Net.CreateRoom("other", true, true, 2, new Hashtable { { "AllowJoin", true }, { "Priority", 1 } }, new[] { "AllowJoin", "Priority" });
		host.Service();
		Engine.Tap(Find<RandomMatchButton>().gameObject);
		Engine.Frames(2);
		// The other client hosts first, so the game's random match joins its room.
		Assert.Equal("other", game.CurrentRoom.Name);

		host.Send(CustomRequest.SendRejectPVP, ParamKeyLobby.RejectPVPAlert, true);
		Engine.Frames(2);
		Assert.Null(game.CurrentRoom);
		// After a reject the game leaves the room and gets a FakePVP opponent named Player, with
		// Start shown.
		Assert.Equal(GamePlayMode.FakePVP, Manager.UserProfileManager.GetSelectedProfile().GameMode);
		Assert.Equal("Player", Manager.UserProfileManager.EnemyProfile.PlayerName);
		Assert.True(Find<StartButton>().Visible);
	}

	[Fact]
	public void WithoutEnoughEnergyNoMatchIsSought()
	{
		PhotonNetworkManager game = InLobby();
		// 29 points is one below the 30 a match needs, so only the lobby popup shows and the game
		// stays in the lobby without a room.
		Manager.UserProfileManager.PvpPoint = 29;
		Engine.Tap(Find<RandomMatchButton>().gameObject);
		Engine.Frames(3);
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Lobby));
		Assert.Equal(ClientState.JoinedLobby, game.State);
	}

	[Fact]
	public void ABadReadyIsAnsweredNoAndAnOpponentLeavingReopensTheLobby()
	{
		PhotonNetworkManager game = InLobby();
		Peer guest = Meet(new PVPProfile(true, true) { PlayerName = "Guest" });
		Engine.RunFor(0.5f);
		guest.Got.Clear();
		// A ready without a profile or StartGameState is answered false, and EnemyProfile keeps
		// the guest's earlier one.
		guest.Send(CustomRequest.SendReady, ParamKeyLobby.ReturnBool, false);
		Engine.Frame();
		guest.Service();
		Assert.Equal(false, guest.Last(CustomResponse.ClientReady)[(int)ParamKeyLobby.ReturnBool]);
		Assert.Equal("Guest", Manager.UserProfileManager.EnemyProfile.PlayerName);

		guest.Net.LeaveRoom();
		guest.Service();
		Engine.Frames(3);
		// The guest leaving closes the room for the game and reopens the Lobby with the disconnect
		// message.
		Assert.True(Shows(PopupType.Lobby, "txt_OpponentDisconnectLobby"));
		Assert.True(Find<Lobby>().showLobby);
		Assert.Null(game.CurrentRoom);

	}

	[Fact]
	public void LeavingTheReadyPageLeavesTheRoomAndBackGoesToTheMapHostingAgain()
	{
		PhotonNetworkManager game = InLobby();
		Peer guest = Meet(new PVPProfile(true, true));
		Engine.RunFor(0.5f);
		// Back on the ready page leaves the room, where the guest stays alone, and shows the
		// Lobby.
		Engine.Tap(Find<LobbyBackButton>().gameObject);
		Engine.Frames(2);
		Assert.True(Find<Lobby>().showLobby);
		Assert.Null(game.CurrentRoom);
		Assert.Equal(1, guest.Net.CurrentRoom.PlayerCount);

		// Back from the Lobby goes to Map, where the game hosts its own room again.
		Manager.SceneManager.OnClickBack();
		Engine.RunFor(2f);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(game.IsHost());
	}

	[Fact]
	public void ThePvpAlertFlashesWhenSomeoneJoinsAndLeadsFromTheMapToTheLobby()
	{
		PhotonNetworkManager game = StartGame();
		BuildScenes();
		GoTo(Scene.MapSelection);
		GameObject alert = new GameObject("PVPAlert");
		// The alert's collider starts off, and someone joining the game's room turns it on so it
		// can be tapped.
		alert.AddComponent<BoxCollider>().enabled = false;
		alert.AddComponent<PVPAlert>();
		Engine.Frame();
		Peer guest = new Peer();
		guest.Net.JoinRoom(game.CurrentRoom.Name);
		guest.Service();
		Engine.Frames(2);
		Assert.True(alert.collider.enabled);

		Engine.Tap(alert);
		Engine.RunFor(2f);
		Assert.Equal("Lobby", Application.loadedLevelName);
		guest.Service();
		// Reaching the Lobby from the alert sends the guest the game's profile with Hero1.
		Assert.Equal("Hero1", ((PVPProfile)guest.Last(CustomRequest.PVPProfile)[(int)ParamKeyLobby.PVPProfile]).HeroKey);
	}

	[Fact]
	public void ChallengeAsksForAFacebookLoginThenHostsAndEscapeLeaves()
	{
		PhotonNetworkManager game = InLobby();
		Engine.Tap(Find<ChallengeButton>().gameObject);
		Engine.Frames(2);
		// Without a Facebook login Challenge only shows a reminder and creates no room.
		Assert.True(Shows(PopupType.Lobby, "txt_RemindFBLogin"));
		Assert.Null(game.CurrentRoom);
		Manager.PopupManager.HideLastPopup();
		Engine.RunFor(1f);

		FacebookAndroid.TestAccessToken = "token";
		Manager.FacebookWrapper.LoginWithRequestedPermissions(new string[0]);
		Engine.Tap(Find<ChallengeButton>().gameObject);
		Engine.Frames(3);
		Assert.True(Shows(PopupType.Lobby, "txt_WaitOpponent"));
		// After login, Challenge hosts with Priority 1 and waits. Escape leaves the room and
		// clears PendingCreateRoom.
		Assert.Equal(1, game.CurrentRoom.CustomProperties["Priority"]);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frames(3);
		Assert.Null(game.CurrentRoom);
		Assert.False(Find<Lobby>().PendingCreateRoom);

		// The upgrade button goes to the upgrade menu
		Engine.Tap(Find<LobbyUpgradeButton>().gameObject);
		Engine.RunFor(2f);
		Assert.Equal("Upgrade", Application.loadedLevelName);
	}
}
