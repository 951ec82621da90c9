/*
 * Overrides the summonInterval variable on the GameCore PlayMaker FSM with the buff value and
 * restores the value read at Awake on reset, toggling a debuff effect on every auto-hero and
 * manual summon button when the hero belongs to the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonCoolDownBuff : Buff {
	
	protected const string RESOURCE_EFFECT = "Effect/Item/silent/silent_effect";
	
	private double originalCoolDown;
	private PlayMakerFSM fsm;
	private HutongGames.PlayMaker.FsmFloat coolDown;
	private Hero unit;
	protected exSpriteAnimation effectAnimation;
	private List<SummonButton> summonButtons;
	
	protected override void Awake() {
		base.Awake();
		fsm = GameObject.Find("GameCore").GetComponent<PlayMakerFSM>();
		// Read once at Awake, so Reset restores this value even after several updates.
		coolDown = fsm.FsmVariables.GetFsmFloat("summonInterval");
		originalCoolDown = coolDown.Value;

		unit = GetComponentInChildren<Hero>();

		AutoHeroSummonButton[] autoSummons = GameObject.Find("AutoHeroControl").GetComponentsInChildren<AutoHeroSummonButton>();
		SummonButton[] btns = GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>();
		summonButtons = new List<SummonButton>(autoSummons);
		summonButtons.AddRange(btns);
	}
	
	public override void AddBuff(BuffData buff)
	{
		base.AddBuff (buff);

		// The button effect plays only for a value of exactly -10 or an effect-only buff, and only
		// for the player's hero.
		if (buff.value == -10f || buff.effectOnly) {
			if (unit.UnitOwner == UnitOwner.Player) {
				for(int i=0; i<summonButtons.Count; i++)
				{
					summonButtons[i].PlayDebuffEffect(true);
				}
			}
		}
	}

	protected override void Reset ()
	{
		fsm.FsmVariables.GetFsmFloat("summonInterval").Value = (float)originalCoolDown;

		if (unit.UnitOwner == UnitOwner.Player) {
			for(int i=0; i<summonButtons.Count; i++)
			{
				summonButtons[i].PlayDebuffEffect(false);
			}
		}
	}

	protected override void UpdateValue (float value)
	{
		fsm.FsmVariables.GetFsmFloat("summonInterval").Value = value;
	}
}
