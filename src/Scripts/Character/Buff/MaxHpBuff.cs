using UnityEngine;

public class MaxHpBuff : Buff
{
  private float originalMaxHp;

  protected override void Awake ()
  {
    base.Awake ();
    originalMaxHp = bk.MaxHp;
  }

  protected override void Reset ()
  {
    bk.MaxHp = originalMaxHp;
    if (bk.Hp > bk.MaxHp)
    {
      bk.Hp = bk.MaxHp;
    }
  }

  /// <summary>
  /// 依照疊加的數值改變Buff的MaxHp力
  /// </summary>
  /// <param name="value">Value.</param>
  protected override void UpdateValue (float value)
  {
    bk.MaxHp = originalMaxHp + value;
    if (bk.Hp > bk.MaxHp)
    {
      bk.Hp = bk.MaxHp;
    }
  }
}
