/// <summary>
/// Named layer numbers for ally and enemy bodies and sight, plus portal, air and wild-sight layers.
/// </summary>
public enum CustomLayer
{
    AllyBody = 8,
    AllySight = 9,

    EnemyBody = 10,
    EnemySight = 11,

    AllyPortal = 12,
    AllyPortalSight = 13,

    EnemyPortal = 14,
    EnemyPortalSight = 15,

    AllyAirBody = 20,
    AllyAirSight = 21,
    EnemyAirBody = 22,
    EnemyAirSight = 23,

    AllyWildSight = 24,
    EnemyWildSight = 25
}
