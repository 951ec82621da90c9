using UnityEngine;

public class MeleeIntervalBuff : ActionIntervalBuff
{
	protected override void Awake ()
	{
		base.Awake ();
		action = bk.GetComponent<MeleeAttack>();
    originalInterval = action.interval;
	}
}
