/// <summary>
/// Scene ids listed out of order; together they cover 0 to 14 once each, and Title is 0, the
/// default.
/// </summary>
public enum Scene
{
    Loading = 6,
    Title = 0,
    Lobby = 11,
    Ending = 12,
    MapSelection = 1,
    UserProfile = 2,
    SelectionMenu = 4,
    Option = 13,
    UpgradeMenu = 3,
    Tutorial = 7,
    SelectLevel = 14,
    OP_Hero1 = 8,
    OP_Hero2 = 9,
    OP_Hero3 = 10,
    PlayGame = 5
}
