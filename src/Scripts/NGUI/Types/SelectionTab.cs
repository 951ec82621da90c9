/// <summary>
/// Tabs for skills, allies, items and PVP items; Skill is 0.
/// </summary>
public enum SelectionTab
{
    Skill,
    Ally,
    Item,
    PVPItem
}
