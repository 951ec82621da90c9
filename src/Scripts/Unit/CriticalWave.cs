/// <summary>
/// Critical wave states; CriticalWaveEvent passes an int, not a CriticalWave.
/// </summary>
public enum CriticalWave
{
    None,
    WithEffect,
    NoEffect
}

public delegate void CriticalWaveEvent(int criticalWave);
