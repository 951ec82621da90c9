/// <summary>
/// Who owns a unit: Player, Unit or Enemy; Player is 0.
/// </summary>
public enum UnitOwner
{
    Player,
    Unit,
    Enemy
}
