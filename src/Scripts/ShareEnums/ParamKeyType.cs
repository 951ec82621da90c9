/// <summary>
/// Keys for the parameter tables sent with custom events, one enum per event; most restart at 0, so
/// only the enum tells keys apart, while ParamKeyBasic uses the negatives -20 and -19.
/// </summary>
public enum ParamKeyBasic
{
    EventCode = -20,
    Sender = -19
}

public enum ParamKeyDataSync
{
    GameData = 0
}

public enum ParamKeyLobby
{
    ReturnBool = 0,
    InLobby = 1,
    StartGameState = 2,
    PVPProfile = 3,
    RejectPVPAlert = 4,
}

public enum ParamKeyHeroMove
{
    Direction = 0,
    Position = 1
}

public enum ParamKeySummonEvent
{
    AllowSummon = 0,
    UnitOwner = 1,
    SummonIndex = 2,
    CoolDownTimerIndex = 3,
    SummonPosition = 4,
    MPData = 5
}

public enum ParamKeySPAttack
{
    SPIndex = 0,
    Position = 1
}

public enum ParamKeyUseItem
{
    ValidToUse = 0,
    ItemKey = 1
}

public enum ParamKeyUpgradeMP
{
    IsHostUpgrade = 0,
    UpgradeSuccess = 1,
    MPData = 2
}

/// <summary>
/// Unlike the other key enums, this one is backed by byte.
/// </summary>
public enum ParamKeyGameEnd : byte {
    PlayerWinLose = 0,
    PVPAwardPoint = 1
}

public enum ParamKeyRetry
{
    Retry = 0
}
