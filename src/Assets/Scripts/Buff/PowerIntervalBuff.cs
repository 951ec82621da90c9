/*
 * Targets the owner's PowerAttack interval and records its starting interval as base.
 */
using UnityEngine;

public class PowerIntervalBuff : ActionIntervalBuff {

	protected override void Awake() {
		base.Awake();
		action  = ownerUnit.GetComponent<PowerAttack>();
		originalInterval = action.interval;
	}
}
