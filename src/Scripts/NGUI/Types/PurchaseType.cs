/// <summary>
/// Kinds of purchase, from heroes and bases through items and support.
/// </summary>
public enum PurchaseType
{
    Hero, 
    Base,
    AutoHero,
    Unit,
    SpecialSkill,
    Item,
    Support
}
