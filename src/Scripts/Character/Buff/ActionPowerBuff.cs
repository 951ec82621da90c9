/*
 * Sets an Action's Power to the captured original plus the stacked value, and Reset restores it; a
 * null action makes every step do nothing.
 */
using UnityEngine;

public class ActionPowerBuff : Buff
{
	protected float originalPower;
	protected Action action;

	protected override void Awake ()
	{
		base.Awake ();
		if (action != null)
		{
			originalPower = action.Power;
		}
	}

	protected override void Reset ()
	{
		if (action != null)
		{
			action.Power = originalPower;		
		}
	}

	protected override void UpdateValue (float value)
	{
		if (action != null)
		{
			action.Power = originalPower + value;		
		}
	}
}
