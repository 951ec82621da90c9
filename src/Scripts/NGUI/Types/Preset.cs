/// <summary>
/// Preset sources: user profile, config or random selection; UserProfile is 0.
/// </summary>
public enum Preset
{
    UserProfile,
    Config,
    RandomSelect
}
