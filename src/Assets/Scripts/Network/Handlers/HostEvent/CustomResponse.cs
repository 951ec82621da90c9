/// <summary>
/// Byte codes for custom network events; from DataSync on, each CustomResponse value is its
/// CustomRequest counterpart plus 50, e.g. HeroMove 104 and 154.
/// </summary>
public enum EventCode : byte
{
    CustomEvent = 100
}

public enum CustomResponse : byte
{
    ClientReady = 150,
    StartSetup = 151,
    StartGame = 152,
    DataSync = 153,
    HeroMove = 154,
    SummonUnit = 155,
    SpecialAttack = 156,
    UseItem = 157,
    UpgradeMP = 158,
    PVPProfile = 159,
    StartGameReady = 160,
    GameEnd = 161,
    Retry = 162
}
