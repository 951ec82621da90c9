/*
 * Adds the stacked value to the character's Defense over the value captured in Awake. Reset
 * restores that value and finishes buffEffect when one is set.
 */
using UnityEngine;

public class InvincibleBuff : Buff
{
  public const float INVINCIBLE_ARMOR = 100000f;
  protected const string RESOURCE_EFFECT = "Prefabs/Effects/Invincible";
  private Character character;
  private float originalDefense;
  private BuffEffect buffEffect;

  protected override void Awake ()
  {
    base.Awake ();
    character = GetComponent<Character>();
    originalDefense = character.Defense;
  }

  protected override void Reset ()
  {
    character.Defense = originalDefense;
    if (buffEffect != null)
    {
      buffEffect.Finish ();
    }
  }

  /// <summary>
  /// 依照疊加的數值改變Buff的防禦力
  /// </summary>
  /// <param name="value">Value.</param>
  protected override void UpdateValue (float value)
  {
    character.Defense = originalDefense + value;
  }
}
