/*
 * Points the inherited interval buff at RangedAttack before base Awake runs.
 */
using UnityEngine;

public class RangedIntervalBuff : ActionIntervalBuff {

	protected override void Awake() {
		action  = GetComponent<RangedAttack>();
		base.Awake();
	}
}
