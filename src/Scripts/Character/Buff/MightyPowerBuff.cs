/*
 * Targets MightyAttack's power; action is set before base Awake captures it.
 */
using UnityEngine;

public class MightyPowerBuff : ActionPowerBuff
{
  protected override void Awake ()
  {
    action = GetComponent<MightyAttack>();
    base.Awake ();
  }
}
