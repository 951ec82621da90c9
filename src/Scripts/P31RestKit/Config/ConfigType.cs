/// <summary>
/// Enum of Config Type
/// </summary>
public enum ConfigType
{
    /// <summary>
    /// Army unit's config
    /// </summary>
    ArmyUnit,
    /// <summary>
    /// Item's config
    /// </summary>
    Item,
    /// <summary>
    /// Level's config
    /// </summary>
    Level,
    /// <summary>
    /// The values follow declaration order, e.g. ArmyUnit 0, EnvUnit 3 and Achievement 10. Add new
    /// members at the end.
    /// </summary>
    EnvUnit,
    /// <summary>
    /// special attack's config
    /// </summary>
    SpecialAttack,
    /// <summary>
    /// game's config
    /// </summary>
    Game,
    /// <summary>
    /// Dungeon's config
    /// </summary>
    Dungeon,
    /// <summary>
    /// Package's config
    /// </summary>
    Package,
    /// <summary>
    /// New player tutorial's config
    /// </summary>
    Tutorial,
    /// <summary>
    /// Gift's config
    /// </summary>
    Gift,
    /// <summary>
    /// Achievement config
    /// </summary>
    Achievement,
}

/// <summary>
/// Enum of Language
/// </summary>
public enum GameLanguage
{
    /// <summary>
    /// The order differs from LocaleIndex, e.g. Japanese is 1 here but JA is 3 there.
    /// </summary>
    English, Japanese, zh_Hant, zh_Hans, Korean, French, German, Spanish, Portuguese
}
