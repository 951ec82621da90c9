using UnityEngine;

public class MightyIntervalBuff : ActionIntervalBuff
{
  protected override void Awake ()
  {
    base.Awake ();
    action = bk.GetComponent<MightyAttack>();
    originalInterval = action.interval;
  }
}
