/// <summary>
/// Sets up a Character from a unit Definition, optionally for a given level.
/// </summary>
public interface IConfiguration
{
    Character SetupConfig(Definition unitDef, Character paramChar);
    Character SetupConfig(Definition unitDef, Character paramChar, int level);
}
