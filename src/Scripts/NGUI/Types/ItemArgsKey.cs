/// <summary>
/// Integer keys 0 and 1 for the sender and hero entries.
/// </summary>
public enum ItemArgsKey
{
    EventSender = 0,
    Hero = 1
}
