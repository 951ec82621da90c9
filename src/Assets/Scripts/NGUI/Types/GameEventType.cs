/// <summary>
/// Event kinds passed as the first argument of ItemEventHandler, starting from GameStart.
/// </summary>
public enum GameEventType
{
    GameStart,
    HeroSummon,
    UnitSummon,
    UnitDead,
    PlayerPressItem
}
