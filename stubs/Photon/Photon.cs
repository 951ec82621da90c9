// Stand-in for Photon's client library (ExitGames.Client.Photon with its LoadBalancing, Lite and
// Encryption parts). A game's server is not rebuilt: a static in-process room registry answers the
// clients, so that clients in one process connect, list, create, join and leave rooms, see players come
// and go, and get each other's events, whose enum keys and values arrive as numbers, as over Photon's wire.
// What a client is told waits in its queue until it calls Service(). No socket, no address.
using System;
using System.Collections;
using System.Collections.Generic;

// Named by the lobby's using lines; the client lives in LoadBalancing, and nothing is sent, so nothing is encrypted.
namespace ExitGames.Client.Photon.Lite { }
namespace ExitGames.Client.Photon.Encryption { }

namespace ExitGames.Client.Photon.LoadBalancing {
	public enum ClientState { Uninitialized, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, ConnectingToGameserver, Joined, DisconnectingFromGameserver, Disconnecting, Disconnected }
	public enum OperationCode { JoinLobby, CreateGame, JoinGame, JoinRandomGame, Leave }
	public enum ErrorCode { Ok, GameIdAlreadyExists, GameDoesNotExist, GameClosed, GameFull, NoRandomMatchFound }
	public enum StatusCode { Connect, Disconnect }

	public class OperationResponse {
		public OperationCode OperationCode;
		public ErrorCode ReturnCode;
	}

	public class EventData {
		public byte Code;
		public int Sender;
		public Hashtable Content;
	}

	// Codes of the events the server sends itself; a game's own events use lower codes.
	public static class EventCode {
		public const byte Join = 255, Leave = 254, GameList = 253, GameListUpdate = 252;
	}

	public class Player {
		public int ID;
		public string Name;
		internal LoadBalancingClient client;
	}

	public class Room {
		public string Name;
		public bool IsOpen, IsVisible;
		public byte MaxPlayers;
		public Hashtable CustomProperties = new Hashtable();
		public Dictionary<int, Player> Players = new Dictionary<int, Player>();
		internal string[] lobbyProperties;
		internal int lastActor;

		public int PlayerCount { get { return Players.Count; } }
		public int MasterClientId { get { int id = 0; foreach (int a in Players.Keys) if (id == 0 || a < id) id = a; return id; } }
		internal bool Full { get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; } }

		/// <summary>
		/// Every client in a room shares this object, so the change shows at once and raises no
		/// event. Real Photon sends it to the server, which tells the other players.
		/// </summary>
		public void SetCustomProperties(Hashtable properties) {
			foreach (DictionaryEntry e in properties) CustomProperties[e.Key] = e.Value;
			LoadBalancingClient.ListChanged();
		}

		internal bool Listed(object key) {
			return lobbyProperties != null && Array.IndexOf(lobbyProperties, key) >= 0;
		}

		// What the lobby sees of a room: a copy made when the list is sent, with the listed properties only.
		internal Room Listing() {
			Room r = new Room { Name = Name, IsOpen = IsOpen, IsVisible = IsVisible, MaxPlayers = MaxPlayers, Players = new Dictionary<int, Player>(Players) };
			foreach (DictionaryEntry e in CustomProperties) if (Listed(e.Key)) r.CustomProperties[e.Key] = e.Value;
			return r;
		}
	}

	public class LoadBalancingPeer {
		public int RoundTripTime;
	}

	public abstract class LoadBalancingClient {
		static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		static readonly List<LoadBalancingClient> lobby = new List<LoadBalancingClient>();
		readonly Queue<System.Action> incoming = new Queue<System.Action>();
		Room joined;
		Player me;

		public LoadBalancingPeer loadBalancingPeer = new LoadBalancingPeer();
		public ClientState State { get; private set; }
		public Room CurrentRoom { get; private set; }
		public Player LocalPlayer { get; private set; }
		public Dictionary<string, Room> RoomInfoList { get; private set; } = new Dictionary<string, Room>();
		public string PlayerName { get; set; }
		/// <summary>
		/// Real Photon holds the game server's address here after the master server answers.
		/// </summary>
		public string GameServerAddress { get { return null; } } // no network: no server has an address

		protected abstract void OnStatusChanged(StatusCode status);
		protected abstract void OnOperationResponse(OperationResponse response);
		protected abstract void OnEvent(EventData data);

		// For tests: the server forgets every room and every client.
		public static void ResetServer() { rooms.Clear(); lobby.Clear(); }

		bool Connected { get { return State != ClientState.Uninitialized && State != ClientState.Disconnecting && State != ClientState.Disconnected; } }
		bool OnMaster { get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby; } }

		public void Service() {
			while (incoming.Count > 0) incoming.Dequeue()();
		}

		public bool ConnectToMaster(string appId, string gameVersion, string playerName) {
			if (Connected) return false;
			PlayerName = playerName;
			State = ClientState.ConnectingToMasterserver;
			incoming.Enqueue(() => { State = ClientState.ConnectedToMaster; OnStatusChanged(StatusCode.Connect); });
			return true;
		}

		public void Disconnect() {
			if (!Connected) return;
			Leave();
			incoming.Clear();
			State = ClientState.Disconnecting;
			incoming.Enqueue(() => { State = ClientState.Disconnected; CurrentRoom = null; LocalPlayer = null; OnStatusChanged(StatusCode.Disconnect); });
		}

		public bool OpJoinLobby() {
			if (State != ClientState.ConnectedToMaster) return false;
			lobby.Add(this);
			Dictionary<string, Room> list = Listing();
			Reply(OperationCode.JoinLobby, ErrorCode.Ok, () => State = ClientState.JoinedLobby);
			Tell(this, EventCode.GameList, 0, null, list);
			return true;
		}

		public bool OpCreateRoom(string name, bool isVisible, bool isOpen, byte maxPlayers, Hashtable customProperties, string[] propsListedInLobby) {
			if (!OnMaster) return false;
			if (rooms.ContainsKey(name)) return Reply(OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists, null);
			Room room = new Room { Name = name, IsVisible = isVisible, IsOpen = isOpen, MaxPlayers = maxPlayers, lobbyProperties = propsListedInLobby };
			if (customProperties != null) room.CustomProperties = new Hashtable(customProperties);
			rooms[name] = room;
			return Enter(room, OperationCode.CreateGame);
		}

		public bool OpJoinRoom(string name) {
			if (!OnMaster) return false;
			Room room;
			ErrorCode error = !rooms.TryGetValue(name, out room) ? ErrorCode.GameDoesNotExist : !room.IsOpen ? ErrorCode.GameClosed : room.Full ? ErrorCode.GameFull : ErrorCode.Ok;
			return error == ErrorCode.Ok ? Enter(room, OperationCode.JoinGame) : Reply(OperationCode.JoinGame, error, null);
		}

		// The first open, visible room with space whose listed properties hold every value of the filter.
		public bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) {
			if (!OnMaster) return false;
			foreach (Room room in rooms.Values) {
				if (!room.IsOpen || !room.IsVisible || room.Full || (expectedMaxPlayers > 0 && room.MaxPlayers != expectedMaxPlayers)) continue;
				bool match = true;
				if (expectedCustomRoomProperties != null)
					foreach (DictionaryEntry e in expectedCustomRoomProperties) match &= room.Listed(e.Key) && Equals(room.CustomProperties[e.Key], e.Value);
				if (match) return Enter(room, OperationCode.JoinRandomGame);
			}
			return Reply(OperationCode.JoinRandomGame, ErrorCode.NoRandomMatchFound, null);
		}

		public bool OpLeaveRoom() {
			if (State != ClientState.Joined) return false;
			Leave();
			State = ClientState.DisconnectingFromGameserver;
			return Reply(OperationCode.Leave, ErrorCode.Ok, () => { CurrentRoom = null; LocalPlayer = null; State = ClientState.ConnectedToMaster; });
		}

		// Sent to the other players of the room; each gets its own copy, as if it had come over the wire.
		public bool OpRaiseEvent(byte eventCode, Hashtable customEventContent) {
			if (State != ClientState.Joined) return false;
			foreach (Player p in joined.Players.Values)
				if (p != me) Tell(p.client, eventCode, me.ID, Wire(customEventContent), null);
			return true;
		}

		// The wire keeps no enum types: an enum key or value arrives as its underlying number (byte, int...).
		// A table that holds a key both as a number (as it came in) and as an enum (set since) sends the enum's entry.
		static Hashtable Wire(Hashtable content) {
			Hashtable copy = new Hashtable();
			foreach (bool enums in new[] { false, true })
				foreach (DictionaryEntry e in content) if (e.Key is Enum == enums) copy[Number(e.Key)] = Number(e.Value);
			return copy;
		}

		static object Number(object value) {
			return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
		}

		bool Enter(Room room, OperationCode operation) {
			lobby.Remove(this);
			Player player = new Player { ID = ++room.lastActor, Name = PlayerName, client = this };
			foreach (Player p in room.Players.Values) Tell(p.client, EventCode.Join, player.ID, null, null);
			room.Players[player.ID] = player;
			joined = room;
			me = player;
			State = ClientState.ConnectingToGameserver;
			ListChanged();
			return Reply(operation, ErrorCode.Ok, () => { CurrentRoom = room; LocalPlayer = player; State = ClientState.Joined; });
		}

		void Leave() {
			lobby.Remove(this);
			if (joined == null) return;
			joined.Players.Remove(me.ID);
			foreach (Player p in joined.Players.Values) Tell(p.client, EventCode.Leave, me.ID, null, null);
			if (joined.Players.Count == 0) rooms.Remove(joined.Name);
			joined = null;
			ListChanged();
		}

		// The answer to an operation waits for Service(); the time it waited is the round trip.
		bool Reply(OperationCode operation, ErrorCode error, System.Action apply) {
			long sent = Environment.TickCount64;
			incoming.Enqueue(() => {
				loadBalancingPeer.RoundTripTime = (int)(Environment.TickCount64 - sent);
				if (apply != null) apply();
				OnOperationResponse(new OperationResponse { OperationCode = operation, ReturnCode = error });
			});
			return true;
		}

		static void Tell(LoadBalancingClient client, byte code, int sender, Hashtable content, Dictionary<string, Room> list) {
			client.incoming.Enqueue(() => {
				if (list != null) client.RoomInfoList = list;
				client.OnEvent(new EventData { Code = code, Sender = sender, Content = content });
			});
		}

		static Dictionary<string, Room> Listing() {
			Dictionary<string, Room> list = new Dictionary<string, Room>();
			foreach (Room room in rooms.Values) if (room.IsVisible) list[room.Name] = room.Listing();
			return list;
		}

		internal static void ListChanged() {
			foreach (LoadBalancingClient client in lobby) Tell(client, EventCode.GameListUpdate, 0, null, Listing());
		}
	}
}
