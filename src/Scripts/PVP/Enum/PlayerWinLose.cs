/// <summary>
/// Enum define Player Win/Lose
/// </summary>
public enum PlayerWinLose{
    /// <summary>
    /// Normal is 0. Win, Draw and Lose are 1 to 3.
    /// </summary>
    Normal,
    Win,
    Draw,
    Lose
}
