/// <summary>
/// Three lanes in order front, middle, back; FRONT is 0.
/// </summary>
public enum Lanes
{
    FRONT, MID, BACK
}
