/*
 * Plays stage 1-1 and adds to the hero's PlayMaker FSM the states and transitions the tests need.
 * It then drives the hero through the control buttons, the skill button and the passing of time.
 * The walking test checks the distance per held second at two frame rates, the skill test checks
 * damage, the hero's own life and the cooldown, and the last test checks regeneration. Button
 * builds a control button as the scene holds it.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// The hero: walked by the control buttons within the map, its skills through the skill buttons, its life regained.
public class HeroTests
{
	[Fact]
	public void TheControlButtonsWalkTheHeroWithinTheMap()
	{
		InGame.Play();
		Engine.Frames(3);
		Hero hero = InGame.Units.SummonedHero;
		GameObject right = Button("Right", Character.Direction.Right), left = Button("Left", Character.Direction.Left);
		Fsm fsm = hero.Fsm.Fsm;
		// Stand goes to Walk while a direction is held (yesOrNo true), and Walk returns to Stand
		// once none is held.
		CheckNeedMove go = fsm.AddState("Stand").AddTransition("WALK", "Walk").AddAction<CheckNeedMove>();
		go.gameObject = Units.Own(hero);
		go.yesOrNo = true;
		go.sendEvent = new FsmEvent("WALK");
		FsmState walk = fsm.AddState("Walk").AddTransition("STOP", "Stand");
		MoveCharacter move = walk.AddAction<MoveCharacter>();
		// The walk moves the hero's parent, so positions are read from hero.transform.parent.
		move.gameObject = Units.Own(hero.transform.parent);
		move.characterObject = Units.Own(hero);
		CheckNeedMove stop = walk.AddAction<CheckNeedMove>();
		stop.gameObject = Units.Own(hero);
		stop.yesOrNo = false;
		stop.sendEvent = new FsmEvent("STOP");
		fsm.AddGlobalTransition("STAND", "Stand");
		hero.Fsm.SendEvent("STAND");

		float x = hero.transform.parent.position.x;
		Engine.Press(right, true);
		Engine.RunFor(2f);
		Assert.Equal("Walk", hero.Fsm.ActiveStateName);
		// Two held seconds move the walker about 1.2 units, roughly 0.6 a second.
		Assert.InRange(hero.transform.parent.position.x - x, 1.1f, 1.3f);
		Engine.Press(right, false);
		Engine.Frame();
		Assert.Equal("Stand", hero.Fsm.ActiveStateName);
		x = hero.transform.parent.position.x;	// as far at half the frame rate
		float frameTime = Engine.FrameTime;
		// Doubling the frame time halves the frame rate, yet the distance must stay in the same
		// range, so movement follows elapsed time, not frame count.
		Engine.FrameTime = frameTime * 2;
		try { Engine.Press(right, true); Engine.RunFor(2f); Engine.Press(right, false); Engine.Frame(); }
		finally { Engine.FrameTime = frameTime; }
		Assert.InRange(hero.transform.parent.position.x - x, 1.1f, 1.3f);
		Engine.Press(left, true);
		Engine.RunFor(10f);
		// Ten seconds held left end at x = 1, where the walk stops.
		Assert.Equal(1f, hero.transform.parent.position.x);
	}

	[Fact]
	public void ASkillButtonStartsTheSpecialAttackThatSparesTheHeroAndCoolsDown()
	{
		InGame.Play();
		Engine.Frames(3);
		Engine.RunFor(3.5f);
		Hero hero = InGame.Units.SummonedHero;
		Character enemy = InGame.Unit("Unit/Enemy/Wave01_01_E01");
		Transform walker = hero.transform.parent;
		// Three units short of the enemy, within reach of the special attack.
		walker.position = new Vector3(enemy.transform.parent.position.x - 3, walker.position.y, walker.position.z);	// walked up to the wave's first enemy
		Fsm fsm = hero.Fsm.Fsm;
		fsm.AddState("Special Attack").AddTransition("SPECIAL_ATTACK_FINISHED", "Idle").AddAction<DoSpecialAttack>().gameObject = Units.Own(hero);
		fsm.AddGlobalTransition("START_SPECIAL_ATTACK", "Special Attack");
		GameObject skill = GameObject.Find("SkillControl/Skill0");
		Engine.Tap(skill);
		Assert.Equal("Special Attack", hero.Fsm.ActiveStateName);
		Assert.True(hero.animation.IsPlaying("SP01"));
		Assert.Equal(40f, hero.GetComponent<SpecialAttackPool>().SpecialAttacks[0].Power);
		hero.DealDamage(100);
		// 100 damage taken during the attack leaves life at 500, so the hero loses none while it
		// runs.
		Assert.Equal(500f, hero.Hp);

		Engine.Frame();
		hero.SendMessage("DoSpecialMeleeDamage", 0);
		// The power of 40 gives 20 to each: the enemy goes 100 → 80 and the portal 1000 → 980.
		Assert.Equal(100f - 20, enemy.Hp);	// the power splits between the enemy and its portal behind it
		Assert.Equal(1000f - 20, InGame.Units.EnemyPortal.Hp);
		Engine.RunFor(2.1f);
		Assert.Equal("Idle", hero.Fsm.ActiveStateName);
		Engine.Tap(skill);
		// Just after the attack the skill is cooling down and the tap is ignored; 8 s later it
		// works again.
		Assert.Equal("Idle", hero.Fsm.ActiveStateName);
		Engine.RunFor(8f);
		Engine.Tap(skill);
		Assert.Equal("Special Attack", hero.Fsm.ActiveStateName);
	}

	[Fact]
	public void TheHeroRegainsAHundredthOfItsLifeASecondButNotOnceDead()
	{
		InGame.Play();
		Engine.Frames(3);
		Hero hero = InGame.Units.SummonedHero;
		hero.Hp = 100;
		Engine.RunFor(2f);
		// A hundredth of 500 is 5 a second, so 2 s bring 100 up to about 110.
		Assert.InRange(hero.Hp, 109.5f, 110.5f);
		hero.Hp = 495;
		Engine.RunFor(2f);
		// From 495 the gain stops at the maximum, 500.
		Assert.Equal(500f, hero.Hp);
		hero.Hp = 0;
		Engine.Frame();
		Assert.Equal(0f, hero.Hp);
	}

	// A control button as the scene holds it.
	internal static GameObject Button(string name, Character.Direction direction)
	{
		GameObject button = new GameObject(name, typeof(BoxCollider));
		button.AddComponent<HeroControlButton>().direction = direction;
		return button;
	}
}
