/// <summary>
/// Serializable value type for the mana state: the current amount and level, the generation rate,
/// and two modifiers. Assignment copies every field, so each copy changes independently.
/// </summary>
[System.Serializable]
public struct MPData {
	private float currentMP;
	private int currentMPLevel;
	private double genMPRate;
	private double requireMP; //Modifier to Mana required for cast summon
	private double capacity; //ratio modifier to mana capacity
	
	public int CurrentMPLevel{
		get{return currentMPLevel;}
		set{currentMPLevel = value;}
	}
	public float CurrentMP{
		get{return currentMP;}
		set{currentMP = value;}
	}
	public double GenMPRate{
		get{return genMPRate;}
		set{genMPRate = value;}
	}
	public double RequireMP{
		get{return requireMP;}
		set{requireMP = value;}
		
	}
	public double Capacity{
		get{return capacity;}
		set{capacity = value;}
	}
}
