/*
 * Points the inherited critical-rate buff at RangedAttack before base Awake runs.
 */
using UnityEngine;

public class RangedCriticalRateBuff : ActionCriticalRateBuff {
	protected override void Awake ()
	{
		action = GetComponent<RangedAttack>();
		base.Awake ();
	}
}
