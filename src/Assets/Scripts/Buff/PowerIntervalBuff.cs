using UnityEngine;

public class PowerIntervalBuff : ActionIntervalBuff {

	protected override void Awake() {
		base.Awake();
		action  = bk.GetComponent<PowerAttack>();
		originalInterval = action.interval;
	}
}
