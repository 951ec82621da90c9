/*
 * Regions for PhotonNetworkManager's perferServerRegion field; US is 0, the default.
 */
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ServerRegion
    {
        US,
        EU,
        ASIA
    }
}
