/*
 * Targets MeleeAttack's power; action is set before base Awake captures it.
 */
using UnityEngine;

public class MeleePowerBuff : ActionPowerBuff
{
  protected override void Awake ()
  {
    action = GetComponent<MeleeAttack>();
    base.Awake ();
  }
}
