/*
 * Notifications PhotonNetworkManager passes to EventHandler. Values are implicit, 0 to 18 in
 * listed order, so inserting a member renumbers every one after it.
 */
namespace ExitGames.Client.Photon.LoadBalancing {
    public enum PhotonNetworkEvent {
        Connected,
        LeftRoom,
        MasterClientSwitched,
        CreateRoomFailed,
        JoinRoomFailed,
        CreatedRoom,
        JoinedLobby,
        LeftLobby,
        Disconnected,
        ConnectionFail,
        FailedToConnect,
        RoomList,
        RoomListUpdate,
        JoinedRoom,
        PlayerConnected,
        PlayerDisconnected,
        RandomJoinFailed,
        ConnectedToMaster,
        AppStats,
    }
}
