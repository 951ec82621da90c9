/*
 * Shifts an Action's interval by the stacked buff value from the interval captured at Awake, so a
 * negative value shortens it. Reset restores the captured interval, and nothing happens while
 * action is null.
 */
using UnityEngine;

public class ActionIntervalBuff : Buff
{
	protected float originalInterval;
	protected Action action;

	protected override void Awake ()
	{
		base.Awake ();
		if (action != null)
		{
			originalInterval = action.interval;
		}
	}

	/// <summary>
	/// 回復原狀
	/// </summary>
	protected override void Reset ()
	{
		if (action != null)
		{
			action.interval = originalInterval;		
		}
	}

	/// <summary>
	/// 依照疊加的數值改變Buff的攻擊間隔
	/// </summary>
	/// <param name="value">Value.</param>
	protected override void UpdateValue (float value)
	{
		if (action != null)
		{
			action.interval = originalInterval + value;		
		}
	}
}
