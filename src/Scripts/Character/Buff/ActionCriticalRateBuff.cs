/*
 * Adds the stacked buff value to an Action's CriticalRate over the rate read in Awake. The action
 * must be assigned before base.Awake runs, or every step does nothing.
 */
using UnityEngine;

public class ActionCriticalRateBuff : Buff
{
	protected float originalCriticalRate;
	protected Action action;

	protected override void Awake ()
	{
		base.Awake ();
		if (action != null)
		{
			originalCriticalRate = action.CriticalRate;
		}
	}

	protected override void Reset ()
	{
		if (action != null)
		{
			action.CriticalRate = originalCriticalRate;	
		}
	}

	protected override void UpdateValue (float value)
	{
		if (action != null)
		{
			action.CriticalRate = originalCriticalRate + value;		
		}
	}
}
