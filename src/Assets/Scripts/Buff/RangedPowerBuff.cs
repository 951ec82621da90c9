/*
 * Points the inherited power buff at RangedAttack before base Awake runs.
 */
using UnityEngine;

public class RangedPowerBuff : ActionPowerBuff {
	protected override void Awake ()
	{
		action = GetComponent<RangedAttack>();
		base.Awake ();
	}
}
