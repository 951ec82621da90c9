/*
 * Sets the unit's Defense to the value captured in Awake plus the stacked buff value, and restores
 * the captured value on Reset.
 */
using UnityEngine;

public class DefenseBuff : Buff
{
	private Unit unit;
	private float originalDefense;

	protected override void Awake ()
	{
		base.Awake ();
		unit = GetComponent<Unit> ();
		originalDefense = unit.Defense;
	}

	protected override void Reset ()
	{
		unit.Defense = originalDefense;
	}

	/// <summary>
	/// 依照疊加的數值改變Buff的防禦力
	/// </summary>
	/// <param name="value">Value.</param>
	protected override void UpdateValue (float value)
	{
		unit.Defense = originalDefense + value;
	}
}
