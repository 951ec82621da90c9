/*
 * Holds a stage's settings and preset tables and walks its waves in order: callers run
 * ResetIterator, then loop HasNextWave and MoveToNextWave, taking each wave's armies through that
 * wave's own cursor.
 */
using System.Collections;
using System.Collections.Generic;

// A stage as LevelConfiguration builds it: its settings, presets and the waves it iterates.
public class LevelDefinition
{
    private ArrayList waveList = new ArrayList();
    /// <summary>
    /// Index of the next wave to return; after MoveToNextWave it equals the 1-based number of the
    /// wave just taken.
    /// </summary>
    private int cursor;

    public int Level { get; set; }
    public Dictionary<string, string> LevelSetting { get; set; }
    public Dictionary<string, string> PresetSetting { get; set; }
    public Dictionary<string, Preset> PresetType { get; set; }
    public Dictionary<string, string> PresetHero { get; set; }
    public Dictionary<string, string> PresetArmy { get; set; }
    public Dictionary<string, string> PresetSkill { get; set; }
    public Dictionary<string, string> LimitedItem { get; set; }
    public Dictionary<string, string> DisplayEnemy { get; set; }

    public ArrayList WaveList {
        get {
            return waveList;
        }
    }

    /// <summary>
    /// Every table starts empty, so a stage that sets nothing gives missing keys rather than a null
    /// table.
    /// </summary>
    public LevelDefinition()
    {
        LevelSetting = new Dictionary<string, string>();
        PresetSetting = new Dictionary<string, string>();
        PresetType = new Dictionary<string, Preset>();
        PresetHero = new Dictionary<string, string>();
        PresetArmy = new Dictionary<string, string>();
        PresetSkill = new Dictionary<string, string>();
        LimitedItem = new Dictionary<string, string>();
        DisplayEnemy = new Dictionary<string, string>();
    }

    public void AddWaveList(ArrayList waves)
    {
        // Appends in the given order; every item must be a WaveDefinition, or the casts in
        // ResetIterator and MoveToNextWave fail.
        waveList.AddRange(waves);
    }

    // Starts the waves, and each wave's armies, from the beginning.
    public void ResetIterator()
    {
        cursor = 0;
        foreach (WaveDefinition wave in waveList)
        {
            wave.ResetIterator();
        }
    }

    public bool HasNextWave()
    {
        return cursor < waveList.Count;
    }

    public WaveDefinition MoveToNextWave()
    {
        // Past the last wave this index throws, so check HasNextWave first.
        return (WaveDefinition)waveList[cursor++];
    }

    // The number of the current wave, from 1.
    public int GetCursor()
    {
        return cursor;
    }
}
