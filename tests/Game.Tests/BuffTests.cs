/*
 * Plays stage 1 and applies buffs to a spawned enemy or the hero, directly through BuffManager or
 * through a skill that carries one. Slow, defense and skill-freeze buffs are expected to change
 * their stat, show their effect, and undo both when their length runs out.
 */
using System.Collections.Generic;
using ixrinia.belrivik.Data;
using UnityEngine;
using Xunit;

// Buffs: BuffManager adds the buff class a BuffData names; the buff changes its stat while it lasts.
public class BuffTests
{
	[Fact]
	public void ASlowingSkillHalvesTheTargetsSpeedForItsDuration()
	{
		UserProfile profile = InGame.Play();
		profile.SelectedSP = new List<string> { "HEROSP01", "HEROSP04" };
		Engine.Frames(3);
		Hero hero = InGame.Units.SummonedHero;
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, 5);
		Engine.Frame();
		hero.DoHeroSPAttack(1, 1);
		hero.SendMessage("DoSpecialMeleeDamage", 1);
		// The skill hits for 25 and halves speed from 1 to 0.5.
		Assert.Equal(100 - 25, enemy.Hp);
		Assert.NotNull(enemy.GetComponent<MoveSpeedBuff>());
		Assert.Equal(0.5f, enemy.MoveSpeed);
		Assert.NotNull(enemy.transform.parent.Find("Slow(Clone)"));
		Engine.RunFor(2.9f);
		Assert.Equal(0.5f, enemy.MoveSpeed);
		Engine.RunFor(0.2f);
		// Speed is still halved at 2.9 seconds and back to 1 by 3.1, and the component and Slow
		// effect are gone.
		Assert.Equal(1f, enemy.MoveSpeed);
		Assert.Null(enemy.GetComponent<MoveSpeedBuff>());
		Assert.Null(enemy.transform.parent.Find("Slow(Clone)"));

		Object.Destroy(enemy.animation);	// a unit without an animation recovers alike
		Engine.Frame();
		hero.SendMessage("DoSpecialMeleeDamage", 1);
		Assert.Equal(0.5f, enemy.MoveSpeed);
		Engine.RunFor(3.1f);
		Assert.Equal(1f, enemy.MoveSpeed);
		Assert.Null(enemy.GetComponent<MoveSpeedBuff>());
	}

	[Fact]
	public void TheSameBuffOnlyLastsLongerAndOthersAddUp()
	{
		InGame.Play();
		Engine.Frames(3);
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, 5);
		BuffManager.AddBuff(Data("A", 10, 2), enemy);
		BuffManager.AddBuff(Data("A", 10, 1), enemy);
		// The second A with a shorter length adds no defense.
		Assert.Equal(10, enemy.Defense);
		BuffManager.AddBuff(Data("B", 5, 3), enemy);
		// A different id stacks, so 10 + 5 = 15.
		Assert.Equal(15, enemy.Defense);
		BuffData never = Data("C", 100, 3);
		never.chance = 0;
		// Chance 0 never applies.
		BuffManager.AddBuff(never, enemy);
		Assert.Equal(15, enemy.Defense);
		Engine.RunFor(2.1f);
		// A ends at about 2 seconds, not 1, leaving B's 5 until it ends at about 3.
		Assert.Equal(5, enemy.Defense);
		Engine.RunFor(1f);
		Assert.Equal(0, enemy.Defense);
		Assert.Null(enemy.GetComponent<DefenseBuff>());

		BuffManager.AddBuff(Data("A", 10, 1), enemy);
		// An added stack counts at once (10 + 5 = 15) and keeps its own length: the first ends at
		// 1 second, the second at 2.
		enemy.GetComponent<DefenseBuff>().AddStack(Data("A", 5, 2));
		Engine.Frame();
		Assert.Equal(15, enemy.Defense);
		Engine.RunFor(1.1f);
		Assert.Equal(5, enemy.Defense);
		Engine.RunFor(1f);
		Assert.Equal(0, enemy.Defense);
		Assert.Null(enemy.GetComponent<DefenseBuff>());
	}

	[Fact]
	public void ACursedHerosSkillButtonsDoNothingUntilTheCurseEnds()
	{
		InGame.Play();
		Engine.Frames(3);
		Hero hero = InGame.Units.SummonedHero;
		hero.Fsm.Fsm.AddState("Special Attack");
		// The hero's graph gets a Special Attack state, so a skill tap that goes through shows as
		// that state.
		hero.Fsm.Fsm.AddGlobalTransition("START_SPECIAL_ATTACK", "Special Attack");
		BuffManager.AddBuff(new BuffData { id = "CI05", name = "FreezeSkillBuff", chance = 1, value = 1, length = 5, visualEffectName = "FreezeSkill" }, hero);
		// The 5 second freeze sets GameCore's freezeSkill flag.
		Assert.True(InGame.Fsm.FsmVariables.GetFsmBool("freezeSkill").Value);
		GameObject skill = GameObject.Find("SkillControl/Skill0");
		Engine.Tap(skill);
		// While frozen, the tap leaves the hero Idle.
		Assert.Equal("Idle", hero.Fsm.ActiveStateName);
		Engine.RunFor(5.1f);
		Assert.False(InGame.Fsm.FsmVariables.GetFsmBool("freezeSkill").Value);
		Engine.Tap(skill);
		Assert.Equal("Special Attack", hero.Fsm.ActiveStateName);
	}

	static BuffData Data(string id, float value, float length)
	{
		// Every buff built here is a certain DefenseBuff, and the id tells whether two of them are
		// the same buff.
		return new BuffData { id = id, name = "DefenseBuff", chance = 1, value = value, length = length, visualEffectName = "Defense" };
	}
}
