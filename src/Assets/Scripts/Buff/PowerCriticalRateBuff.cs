/*
 * Points the inherited critical-rate buff at PowerAttack before base Awake runs.
 */
using UnityEngine;

public class PowerCriticalRateBuff : ActionCriticalRateBuff {
	protected override void Awake ()
	{
		action = GetComponent<PowerAttack>();
		base.Awake ();
	}
}
