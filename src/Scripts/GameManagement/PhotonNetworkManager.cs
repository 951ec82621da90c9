/*
 * Wraps LoadBalancingClient's Op* calls in plainer methods and narrows its status changes,
 * operation responses and events to single PhotonNetworkEvent notifications, each sent through
 * Raise with one int. Both a successful connect and leaving a room call OpJoinLobby, so listeners
 * see a JoinedLobby notification after Connected and after LeftRoom. Creating a room is also
 * reported as joining it, so no separate join is needed. Custom events are neither parsed nor
 * checked here; their code and content pass straight through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary> Custom Enum for client event code </summary>
public enum CustomRequest
{
    /// <summary>
    /// Codes from DataSync to Retry each have a CustomResponse value 50 higher; SendRejectPVP (113)
    /// has none.
    /// </summary>
    SendReady = 100,
    SendStartSetup = 101,
    SendStartGame = 102,
    DataSync = 103,
    HeroMove = 104,
    SummonUnit = 105,
    SpecialAttack = 106,
    UseItem = 107,
    UpgradeMP = 108,
    PVPProfile = 109,
    StartGameReady = 110,
    GameEnd = 111,
    Retry = 112,
    SendRejectPVP = 113
}

// The game's Photon client: turns what the LoadBalancing client reports into PhotonNetworkEvents and hands
// the game's own events (RaiseEvent) on to CustomEventHandler. Service() dispatches both.
public class PhotonNetworkManager : LoadBalancingClient
{
    /// <summary>
    /// data is typed object, but Raise, the only caller, passes a boxed int.
    /// </summary>
    public delegate void NetworkEventDelegate(PhotonNetworkEvent e, object data);
    /// <summary>
    /// Gets the raw code and content of each event that OnEvent does not turn into a
    /// PhotonNetworkEvent.
    /// </summary>
    public delegate void CustomEventDelegate(byte eventCode, Hashtable evData);

    // data: the player's id for PlayerConnected/PlayerDisconnected, the number of rooms for the room lists, else the return code (0 = ok)
    public event NetworkEventDelegate EventHandler;
    public event CustomEventDelegate CustomEventHandler;

    public ServerRegion perferServerRegion;

    /// <summary>
    /// Returns the client's own room dictionary, not a copy; its Count is the data of RoomList and
    /// RoomListUpdate.
    /// </summary>
    public Dictionary<string, Room> Rooms
    {
        get { return RoomInfoList; }
    }

    public int PlayerId
    {
        // Gives -1 instead of throwing when no local player exists yet.
        get { return LocalPlayer == null ? -1 : LocalPlayer.ID; }
    }

    public bool IsHost()
    {
        // False whenever there is no current room, so it can be called before joining.
        return CurrentRoom != null && CurrentRoom.MasterClientId == PlayerId;
    }

    public void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsListedInLobby)
    {
        // maxPlayers is narrowed to byte without a check, so 256 becomes 0 and 300 becomes 44.
        OpCreateRoom(roomName, isVisible, isOpen, (byte)maxPlayers, customRoomProperties, propsListedInLobby);
    }

    public void JoinRoom(string roomName)
    {
        OpJoinRoom(roomName);
    }

    public void JoinRandomRoom(Hashtable expectedCustomRoomProperties, int maxPlayers)
    {
        // Same byte narrowing as CreateRoom applies to maxPlayers.
        OpJoinRandomRoom(expectedCustomRoomProperties, (byte)maxPlayers);
    }

    public void LeaveRoom()
    {
        OpLeaveRoom();
    }

    public void RaiseEvent(byte eventCode, Hashtable evData)
    {
        // Codes meant for other clients come from CustomRequest; on receipt they reach OnEvent's
        // default branch unless they equal one of its four handled codes.
        OpRaiseEvent(eventCode, evData);
    }

    public void ResetCustomEventHandler()
    {
        // Removes every subscriber at once, so a new screen must subscribe again after this.
        CustomEventHandler = null;
    }

    protected override void OnStatusChanged(StatusCode status)
    {
        // Disconnect is reported with data 0; every status other than Connect and Disconnect is
        // ignored.
        if (status == StatusCode.Disconnect)
        {
            Raise(PhotonNetworkEvent.Disconnected, 0);
            return;
        }
        if (status != StatusCode.Connect)
            return;
        // Connected and ConnectedToMaster fire together in this order, then joining the lobby
        // leads to a JoinedLobby notification.
        Raise(PhotonNetworkEvent.Connected, 0);
        Raise(PhotonNetworkEvent.ConnectedToMaster, 0);
        OpJoinLobby();
    }

    protected override void OnOperationResponse(OperationResponse response)
    {
        bool ok = response.ReturnCode == ErrorCode.Ok;
        int code = (int)response.ReturnCode;
        // Operation codes not listed below raise nothing.
        switch (response.OperationCode)
        {
            // JoinedLobby is raised even on failure, so listeners must test the data for a nonzero
            // code.
            case OperationCode.JoinLobby:
                Raise(PhotonNetworkEvent.JoinedLobby, code);
                break;
            case OperationCode.CreateGame:
                // On success listeners get CreatedRoom and then JoinedRoom, both with 0; on
                // failure only CreateRoomFailed.
                Raise(ok ? PhotonNetworkEvent.CreatedRoom : PhotonNetworkEvent.CreateRoomFailed, code);
                if (ok) Raise(PhotonNetworkEvent.JoinedRoom, code);
                break;
            case OperationCode.JoinGame:
                Raise(ok ? PhotonNetworkEvent.JoinedRoom : PhotonNetworkEvent.JoinRoomFailed, code);
                break;
            case OperationCode.JoinRandomGame:
                Raise(ok ? PhotonNetworkEvent.JoinedRoom : PhotonNetworkEvent.RandomJoinFailed, code);
                break;
            case OperationCode.Leave:
                Raise(PhotonNetworkEvent.LeftRoom, code);
                // Rejoining the lobby after a leave keeps room lists coming; JoinedLobby follows
                // once the server answers.
                OpJoinLobby();
                break;
        }
    }

    protected override void OnEvent(EventData data)
    {
        switch (data.Code)
        {
            case ExitGames.Client.Photon.LoadBalancing.EventCode.GameList:
                // Here the data is the room count, not a return code.
                Raise(PhotonNetworkEvent.RoomList, Rooms.Count);
                break;
            case ExitGames.Client.Photon.LoadBalancing.EventCode.GameListUpdate:
                Raise(PhotonNetworkEvent.RoomListUpdate, Rooms.Count);
                break;
            case ExitGames.Client.Photon.LoadBalancing.EventCode.Join:
                Raise(PhotonNetworkEvent.PlayerConnected, data.Sender);
                break;
            case ExitGames.Client.Photon.LoadBalancing.EventCode.Leave:
                Raise(PhotonNetworkEvent.PlayerDisconnected, data.Sender);
                break;
            default:
                // Every unmatched code, LoadBalancing's own included, lands here; with no handler
                // attached the event is dropped.
                if (CustomEventHandler != null) CustomEventHandler(data.Code, data.Content);
                break;
        }
    }

    void Raise(PhotonNetworkEvent e, int data)
    {
        // The null check stops a notification raised before anyone subscribes from throwing.
        if (EventHandler != null) EventHandler(e, data);
    }
}
