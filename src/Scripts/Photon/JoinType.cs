/*
 * How a room is entered: created, joined by name, or joined at random.
 */
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum JoinType
    {
        CreateRoom,
        JoinRoom,
        JoinRandomRoom
    }
}
