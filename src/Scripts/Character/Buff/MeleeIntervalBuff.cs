/*
 * Targets the owner's MeleeAttack interval, recapturing the original after base Awake.
 */
using UnityEngine;

public class MeleeIntervalBuff : ActionIntervalBuff
{
	protected override void Awake ()
	{
		base.Awake ();
		action = ownerUnit.GetComponent<MeleeAttack>();
    originalInterval = action.interval;
	}
}
