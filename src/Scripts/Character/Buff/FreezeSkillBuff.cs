/*
 * Freezes skills through the GameCore PlayMaker bool freezeSkill while the stacked value is
 * nonzero. For a player-owned character, it turns the debuff effect on for every SkillButton under
 * SkillControl when a buff is added and turns it off on Reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreezeSkillBuff : Buff
{
  protected const string RESOURCE_EFFECT = "Effect/Item/curse/curse_effect";
	private Hero hero;
	private bool originalFreezeSkill;
	private PlayMakerFSM fsm;
	private HutongGames.PlayMaker.FsmBool freezeSkill;
	protected exSpriteAnimation effectAnimation;
  private List<SkillButton> skillButtons;

	protected override void Awake ()
	{
		base.Awake ();
		fsm = GameObject.Find("GameCore").GetComponent<PlayMakerFSM>();
		freezeSkill = fsm.FsmVariables.GetFsmBool ("freezeSkill");
		// Captured once, so Reset restores this value rather than forcing false.
		originalFreezeSkill = freezeSkill.Value;
    SkillButton[] skillButton = GameObject.Find ("SkillControl").GetComponentsInChildren<SkillButton>();
    skillButtons = new List<SkillButton> (skillButton);
	}

	public override void AddBuff (BuffData buff)
	{
		base.AddBuff (buff);

    // Failures here, such as a missing Character, are only logged, and the buff data stays added.
    try
    {
      if (GetComponent<Character> ().UnitOwner == UnitOwner.Player)
      {
        for(int i = 0; i < skillButtons.Count; i++)
        {
          skillButtons[i].PlayDebuffEffect(true);
        }
      }
    }
    catch (System.Exception e)
    {
      Debug.LogWarning ("FreezeSkillBuff AddBuff " + e.Message);
    }
	}

	protected override void Reset ()
	{
		fsm.FsmVariables.GetFsmBool ("freezeSkill").Value = originalFreezeSkill;
		if (GetComponent<Character> ().UnitOwner == UnitOwner.Player)
		{
			for(int i = 0; i < skillButtons.Count; i++)
			{
				skillButtons[i].PlayDebuffEffect(false);
			}
		}

    Debug.Log ("Reset " + Time.realtimeSinceStartup);
	}

	protected override void UpdateValue (float value)
	{
		// Any nonzero sum, negative included, sets the freeze.
		if (value == 0)
		{
			fsm.FsmVariables.GetFsmBool ("freezeSkill").Value = false;
		}
		else
		{
			fsm.FsmVariables.GetFsmBool ("freezeSkill").Value = true;
		}
	}
}
