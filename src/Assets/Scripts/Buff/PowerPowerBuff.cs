/*
 * Points the inherited power buff at PowerAttack before base Awake runs.
 */
using UnityEngine;

public class PowerPowerBuff : ActionPowerBuff {
	protected override void Awake ()
	{
		action = GetComponent<PowerAttack>();
		base.Awake ();
	}
}
