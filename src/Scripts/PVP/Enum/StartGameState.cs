/// <summary>
/// Enum define whether Start Game or not
/// </summary>
public enum StartGameState
{
    /// <summary>
    /// Normal is 0, so an unset state does nothing.
    /// </summary>
    Normal, // Not do anything
    WaitingSetup, // Waiting for StartSetup event
    WaitingStartGame // Waiting for StartGame event
}
