/*
 * Targets MeleeAttack's critical rate; action is set before base Awake reads it.
 */
using UnityEngine;

public class MeleeCriticalRateBuff : ActionCriticalRateBuff
{
  protected override void Awake ()
  {
    action = GetComponent<MeleeAttack>();
    base.Awake ();
  }
}
