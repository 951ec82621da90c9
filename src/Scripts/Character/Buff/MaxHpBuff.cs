/*
 * Raises MaxHp by the stacked value over the maximum captured in Awake. Hp is clamped down
 * whenever it exceeds the new maximum, including on Reset, and is never raised.
 */
using UnityEngine;

public class MaxHpBuff : Buff
{
  private float originalMaxHp;

  protected override void Awake ()
  {
    base.Awake ();
    originalMaxHp = ownerUnit.MaxHp;
  }

  protected override void Reset ()
  {
    ownerUnit.MaxHp = originalMaxHp;
    if (ownerUnit.Hp > ownerUnit.MaxHp)
    {
      ownerUnit.Hp = ownerUnit.MaxHp;
    }
  }

  /// <summary>
  /// 依照疊加的數值改變Buff的MaxHp力
  /// </summary>
  /// <param name="value">Value.</param>
  protected override void UpdateValue (float value)
  {
    ownerUnit.MaxHp = originalMaxHp + value;
    if (ownerUnit.Hp > ownerUnit.MaxHp)
    {
      ownerUnit.Hp = ownerUnit.MaxHp;
    }
  }
}
