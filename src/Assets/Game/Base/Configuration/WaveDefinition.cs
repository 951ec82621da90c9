using System.Collections;

// A wave of a stage: the army units it spawns one after another, its interval and critical flag.
public class WaveDefinition
{
    private ArrayList armyList = new ArrayList();
    private int cursor;

    public int WaveInterval { get; set; }
    public int CriticalWave { get; set; }

    public ArrayList ArmyList {
        get {
            return armyList;
        }
    }

    public void AddArmy(Definition unitDef, int count)
    {
        for (int i = 0; i < count; i++)
        {
            armyList.Add(unitDef);
        }
    }

    public void ResetIterator()
    {
        cursor = 0;
    }

    public bool HasNextArmy()
    {
        return cursor < armyList.Count;
    }

    public Definition MoveToNextArmy()
    {
        return (Definition)armyList[cursor++];
    }

    // The number of the current army unit, from 1.
    public int GetCursor()
    {
        return cursor;
    }

    public int ArmyCount()
    {
        return armyList.Count;
    }
}
