/// <summary>
/// Defines if the disconnection is initiated from the perspective of player or opponent
/// </summary>
public enum DisconnectState
{
    /// <summary>
    /// None is 0, so an unset state reads as None.
    /// </summary>
    None,
    Player,
    Opponent
}
