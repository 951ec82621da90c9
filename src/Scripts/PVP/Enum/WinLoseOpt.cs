// Result titles of the result popup, each standing for the PlayerWinLose it shows
public enum WinLoseOpt
{
    Victory = (int)PlayerWinLose.Win,
    Draw = (int)PlayerWinLose.Draw,
    Fail = (int)PlayerWinLose.Lose
}
