/// <summary>
/// How a unit fights: mixed, melee, ranged, healing or summoning; Mix is 0.
/// </summary>
public enum AttackType
{
    Mix,
    Melee,
    Range,
    Heal,
    Summoner
}
