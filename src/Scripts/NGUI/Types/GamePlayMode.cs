/// <summary>
/// Play modes PVE, PVP and FakePVP; PVE is 0, the default.
/// </summary>
public enum GamePlayMode
{
    PVE,
    PVP,
    FakePVP
}
