/*
 * Targets the owner's MightyAttack interval, recapturing the original after base Awake.
 */
using UnityEngine;

public class MightyIntervalBuff : ActionIntervalBuff
{
  protected override void Awake ()
  {
    base.Awake ();
    action = ownerUnit.GetComponent<MightyAttack>();
    originalInterval = action.interval;
  }
}
