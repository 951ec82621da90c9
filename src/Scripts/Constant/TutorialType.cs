/// <summary>
/// Tutorial kinds: upgrade, selection and in-game; Upgrade is 0.
/// </summary>
public enum TutorialType
{
    Upgrade, Select, InGame
}
