/// <summary>
/// Log level of Logger class
/// </summary>
public enum LogLevel
{
	/// <summary>
	/// Default is 0, so an unset level reads as Default.
	/// </summary>
	Default, // Menu and in game except battle log
    InGame, // Log only in play game scene
	Battle, // Battle log
}
