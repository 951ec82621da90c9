/*
 * Applies the stacked value once per accumulated second: it heals when the value is positive,
 * deals its absolute value as damage when negative, and does nothing at zero.
 */
using UnityEngine;

public class CurrentHpBuff : Buff
{
	private Unit unit;
	private float timeElapsed;
	private float value;

	protected override void Awake ()
	{
		base.Awake ();
		unit = GetComponent<Unit> ();
	}

	private void FixedUpdate ()
	{
		timeElapsed += Time.deltaTime;
		if (timeElapsed >= 1.0f)
		{
			// Any time beyond the full second is dropped.
			timeElapsed = 0;
	 		if (value > 0)
			{
				unit.HealDamage (value);
			}
			else if (value < 0)
			{
				unit.DealDamage (Mathf.Abs (value));
			}
		}
	}

	#region implemented abstract members of Buff
	protected override void Reset ()
	{
	}

	protected override void UpdateValue (float value)
	{
		this.value = value;
	}
	#endregion
}
