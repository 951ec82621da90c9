/*
 * Targets MightyAttack's critical rate; action is set before base Awake reads it.
 */
using UnityEngine;

public class MightyCriticalRateBuff : ActionCriticalRateBuff
{
  protected override void Awake ()
  {
    action = GetComponent<MightyAttack>();
    base.Awake ();
  }
}
