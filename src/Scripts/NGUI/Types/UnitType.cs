/// <summary>
/// The enum that defines the unit type
/// </summary>
public enum UnitType
{
	Base,
    Hero, 
    SummonHero,
    SummonUnit,
    EnvUnit,
	ItemSummon,
    EnemyUnit,
    Boss,
    /// <summary>
    /// AllUnitType is last, so its value, 8, equals the count of real types.
    /// </summary>
    AllUnitType
}
