using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using Xunit;
using static ExitGames.Client.Photon.LoadBalancing.PhotonNetworkEvent;

public class PhotonNetworkManagerTests
{
    // A game client as Manager makes it, connected as Lobby connects it, with what it was told.
    class Client
    {
        public readonly PhotonNetworkManager Net = new PhotonNetworkManager();
        public readonly List<PhotonNetworkEvent> Events = new List<PhotonNetworkEvent>();
        public readonly List<int> Data = new List<int>();
        public readonly List<Hashtable> Received = new List<Hashtable>();

        public Client(string name)
        {
            Net.EventHandler += (e, data) => { Events.Add(e); Data.Add((int)data); };
            Net.CustomEventHandler += (code, evData) => Received.Add(evData);
            Net.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", name);
            Net.Service();
        }
    }

    static void Service(params Client[] clients)
    {
        foreach (Client c in clients) c.Net.Service();
    }

    static Hashtable Props(bool allowJoin)
    {
        return new Hashtable { { "AllowJoin", allowJoin }, { "HostPlayer", "host" }, { "SelectedHero", "H1" } };
    }

    static readonly string[] Listed = { "AllowJoin", "HostPlayer" };

    public PhotonNetworkManagerTests()
    {
        LoadBalancingClient.ResetServer();
    }

    [Fact]
    public void TwoPlayersMeetThroughTheLobbyAndExchangeEvents()
    {
        Client host = new Client("host"), guest = new Client("guest");
        Assert.Equal(new[] { Connected, ConnectedToMaster, JoinedLobby, RoomList }, host.Events);
        Assert.Equal(ClientState.JoinedLobby, host.Net.State);

        host.Net.CreateRoom("room000", true, true, 2, Props(true), Listed);
        Service(host, guest);
        Assert.Equal(new[] { CreatedRoom, JoinedRoom }, host.Events.GetRange(4, 2));
        Assert.True(host.Net.IsHost());
        Assert.Equal(RoomListUpdate, guest.Events[guest.Events.Count - 1]);
        Room listed = guest.Net.Rooms["room000"];
        Assert.Equal("host", listed.CustomProperties["HostPlayer"]);
        Assert.Null(listed.CustomProperties["SelectedHero"]);

        guest.Net.JoinRandomRoom(new Hashtable { { "AllowJoin", true } }, 2);
        Assert.Empty(host.Events.FindAll(e => e == PlayerConnected));
        Service(host, guest);
        Assert.Equal(JoinedRoom, guest.Events[guest.Events.Count - 1]);
        Assert.Equal(PlayerConnected, host.Events[host.Events.Count - 1]);
        Assert.Equal(guest.Net.PlayerId, host.Data[host.Data.Count - 1]);
        Assert.Equal(2, host.Net.CurrentRoom.Players.Count);
        Assert.False(guest.Net.IsHost());

        guest.Net.RaiseEvent(100, new Hashtable { { ParamKeyBasic.EventCode, CustomRequest.SendReady } });
        Assert.Empty(host.Received);
        host.Net.Service();
        Assert.Equal((int)CustomRequest.SendReady, host.Received[0][(int)ParamKeyBasic.EventCode]);
        Assert.Empty(guest.Received);

        guest.Net.LeaveRoom();
        Service(host, guest);
        Assert.Equal(PlayerDisconnected, host.Events[host.Events.Count - 1]);
        Assert.Equal(new[] { LeftRoom, JoinedLobby, RoomList }, guest.Events.GetRange(guest.Events.Count - 3, 3));
        Assert.Null(guest.Net.CurrentRoom);
        Assert.Equal(1, guest.Net.Rooms["room000"].PlayerCount);
    }

    [Fact]
    public void MatchmakingFailuresAreReported()
    {
        Client host = new Client("host"), guest = new Client("guest"), third = new Client("third");
        host.Net.CreateRoom("room000", true, true, 2, Props(false), Listed);
        host.Net.Service();

        guest.Net.JoinRandomRoom(new Hashtable { { "AllowJoin", true } }, 2);
        guest.Net.CreateRoom("room000", true, true, 2, Props(true), Listed);
        guest.Net.Service();
        Assert.Equal(new[] { RandomJoinFailed, CreateRoomFailed }, guest.Events.FindAll(e => e == RandomJoinFailed || e == CreateRoomFailed));
        Assert.Equal(ClientState.JoinedLobby, guest.Net.State);

        guest.Net.JoinRoom("room000");
        third.Net.JoinRoom("room000");
        Service(guest, third);
        Assert.Equal(JoinedRoom, guest.Events[guest.Events.Count - 1]);
        Assert.Equal(JoinRoomFailed, third.Events[third.Events.Count - 1]);
    }

    [Fact]
    public void WhenTheHostDropsTheOtherPlayerHostsAndTheRoomGoesWhenEmpty()
    {
        Client host = new Client("host"), guest = new Client("guest"), watcher = new Client("watcher");
        host.Net.CreateRoom("room000", true, true, 2, Props(true), Listed);
        host.Net.Service();
        guest.Net.JoinRoom("room000");
        Service(host, guest);
        Assert.False(guest.Net.IsHost());

        host.Net.Disconnect();
        Service(host, guest);
        Assert.Equal(Disconnected, host.Events[host.Events.Count - 1]);
        Assert.Equal(ClientState.Disconnected, host.Net.State);
        Assert.Equal(PlayerDisconnected, guest.Events[guest.Events.Count - 1]);
        Assert.True(guest.Net.IsHost());

        guest.Net.LeaveRoom();
        Service(guest, watcher);
        Assert.Empty(watcher.Net.Rooms);
    }
}
