/*
 * Plays stage 1, spawns units near the hero and drives combat in two ways. Some tests add
 * PlayMaker states to a unit's graph, and others send the messages its animation event frames
 * would send, such as DoMeleeDamage, FireShot, Heal or Summon. The static Units class builds the
 * graphs both battle and combat tests use. Mortal gives each summoned unit the Death and Knockdown
 * states that damage sends it to. Fighter adds a walk, attack or shoot, and cool-down loop driven
 * by CheckTarget's events.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// Combat: the FSM actions a unit's graph runs and the methods its animations call at their event frames.
public class CombatTests
{
	[Fact]
	public void AHeroStrikesAnEnemyUntilItDiesAndGoes()
	{
		InGame.Play();
		Engine.Frames(3);
		Hero hero = InGame.Units.SummonedHero;
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, hero.transform.parent.position.x + 1);
		Fsm fsm = hero.Fsm.Fsm;
		CheckTarget check = fsm.AddState("Check").AddTransition("ATTACK", "Attack").AddAction<CheckTarget>();
		check.gameObject = Units.Own(hero);
		check.meleeAttackEvent = new FsmEvent("ATTACK");
		PlayMeleeAttackAnimation play = fsm.AddState("Attack").AddAction<PlayMeleeAttackAnimation>();
		play.gameObject = Units.Own(hero);
		play.animName = "Attack";
		// The global CHECK transition lets the test start the check from Idle.
		fsm.AddGlobalTransition("CHECK", "Check");
		object dead = null, gone = null;
		enemy.unitDeadEvent += s => dead = s;
		enemy.unitDestroyEvent += s => gone = s;
		hero.Fsm.SendEvent("CHECK");
		Engine.Frames(2);
		Assert.Equal("Attack", hero.Fsm.ActiveStateName);
		// animName Attack plays the Attack00 clip.
		Assert.True(hero.GetComponent<exSpriteAnimation>().IsPlaying("Attack00"));

		hero.SendMessage("DoMeleeDamage");
		Assert.Equal(100 - 30, enemy.Hp);
		// A strike deals 30 (100 to 70) and starts the cooldown, so CanAttack turns false.
		Assert.False(hero.GetComponent<MeleeAttack>().CanAttack);
		enemy.Hp = 20;
		hero.SendMessage("DoMeleeDamage");
		// With 20 hp left the next strike kills. unitDeadEvent fires at once, while
		// unitDestroyEvent waits for GoToHell's fade, which is over within 1.1 seconds.
		Assert.Equal("Death", enemy.Fsm.ActiveStateName);
		Assert.Same(enemy, dead);
		Assert.Null(gone);
		Engine.RunFor(1.1f);
		Assert.False(hero.GetComponent<MeleeAttack>().HasTarget);
		Assert.Same(enemy, gone);
		Assert.True(enemy == null);
	}

	[Fact]
	public void DefenceTakesFromTheDamageAndACriticalDoublesItAndKnocksBack()
	{
		InGame.Play();
		Engine.Frames(3);
		Character hero = InGame.Units.SummonedHero;
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, 4);
		Engine.Frame();
		enemy.Defense = 10;
		hero.SendMessage("DoMeleeDamage");
		// Defense is taken from the strike's 30: 30 - 10 = 20.
		Assert.Equal(100 - 20, enemy.Hp);
		enemy.Defense = 30;
		hero.SendMessage("DoMeleeDamage");
		Assert.Equal(80, enemy.Hp);
		// Defense 30 leaves nothing, so hp stays 80 and there is no knockdown.
		Assert.Equal("Idle", enemy.Fsm.ActiveStateName);

		enemy.Defense = 0;
		hero.GetComponent<MeleeAttack>().CriticalRate = 1;
		float x = enemy.transform.parent.position.x;
		hero.SendMessage("DoMeleeDamage");
		// CriticalRate 1 makes the strike critical, for 2 × 30 = 60 (80 to 20), and sends the
		// enemy to Knockdown.
		Assert.Equal(80 - 60, enemy.Hp);
		Assert.Equal("Knockdown", enemy.Fsm.ActiveStateName);
		Engine.RunFor(1f);
		// The knockback carries it 2.1 to 2.4 to the right within a second.
		Assert.InRange(enemy.transform.parent.position.x - x, 2.1f, 2.4f);
	}

	[Fact]
	public void AHealerHealsOneWoundedAllyACastUpToItsMaxHp()
	{
		InGame.Play();
		Engine.Frames(3);
		Character healer = InGame.Spawn("G03", UnitOwner.Player, 3);
		Character first = InGame.Spawn("G01", UnitOwner.Player, 4);
		Character second = InGame.Spawn("G04", UnitOwner.Player, 4.5f);
		Engine.Frame();
		HealingSpell spell = healer.GetComponent<HealingSpell>();
		// With every ally at full hp the spell is not needed.
		Assert.False(spell.NeedToUse);
		first.Hp = 115;
		second.Hp = 50;
		Assert.True(spell.NeedToUse);
		healer.SendMessage("Heal");
		// One ally is healed per cast. The first, at 115, is healed by 12 but capped at its 120
		// maximum, and the second is left for later.
		Assert.Equal(120, first.Hp);
		Assert.Equal(50, second.Hp);
		healer.SendMessage("Heal");
		// The next cast heals the second by 12.
		Assert.Equal(50 + 12, second.Hp);
		first.Hp = 0;	// dead ahead of a wounded ally
		healer.SendMessage("Heal");
		Assert.Equal(0, first.Hp);
		// An ally at 0 hp is passed over for the wounded one behind it.
		Assert.Equal(62 + 12, second.Hp);
	}

	// A collider with no body on a layer (the enemies' by default), in the way of what flies or walks
	static void Rock(float x, CustomLayer layer = CustomLayer.EnemyBody)
	{
		GameObject rock = new GameObject("Rock");
		// The trigger collider gets no Rigidbody and no Character.
		rock.AddComponent<BoxCollider>().isTrigger = true;
		rock.layer = (int)layer;
		rock.transform.position = new Vector3(x, 0.3f, 0);
	}

	[Fact]
	public void AShotFliesToTheFirstEnemyAndExplodes()
	{
		InGame.Play();
		Engine.Frames(3);
		Character archer = InGame.Spawn("G02", UnitOwner.Player, 3);
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, 5);
		Rock(4);
		// The archer at x 3 fires right toward the enemy at 5, past the rock at 4.
		archer.SendMessage("FireShot");
		OffsetBullet arrow = (OffsetBullet)Object.FindObjectOfType(typeof(OffsetBullet));
		Assert.Equal(Character.Direction.Right, arrow.FlyingDirection);
		Engine.RunFor(0.1f);
		Assert.Equal(100, enemy.Hp);
		Engine.RunFor(0.2f);
		// The arrow hits between 0.1 and 0.3 seconds for 12, ignores the rock, is destroyed, and
		// logs no exception.
		Assert.Equal(100 - 12, enemy.Hp);
		Assert.True(arrow == null);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void APowerAttackSplitsItsPowerAndItsBlastStopsAtTheFirstEnemy()
	{
		InGame.Play();
		Engine.Frames(3);
		Character hero = InGame.Units.HeroSpawn("Hero3", new Vector3(3, 0.3f, 0));
		Character near = InGame.Spawn("E01", UnitOwner.Enemy, 4);
		Character far = InGame.Spawn("E01", UnitOwner.Enemy, 5);
		Engine.Frame();
		PowerAttack power = hero.GetComponent<PowerAttack>();
		Assert.True(power.NeedToUse);
		hero.SendMessage("DoPowerDamage");
		Assert.Equal(100 - 15, near.Hp);
		// The power attack hits both enemies for 15 each, and afterwards it is no longer needed.
		Assert.Equal(100 - 15, far.Hp);
		Assert.False(power.NeedToUse);

		Rock(3.5f);
		hero.SendMessage("FirePowerShot");
		Engine.RunFor(0.5f);
		Assert.Equal(85 - 30, near.Hp);
		// The power shot ignores the rock at 3.5 and hits the near enemy for 30 (85 to 55). Its
		// blast stops there, so the far enemy keeps 85.
		Assert.Equal(85, far.Hp);
		Assert.Null(Object.FindObjectOfType(typeof(Blast)));
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void ATargetedShotFliesToItsTargetAndABlowoutHitsAllItCoversWhileItLasts()
	{
		UserProfile profile = InGame.Play();
		profile.AllArmyLevel["S01"] = new ObjectLevelDefinition("1");	// the tower stands at its spawn point
		Engine.Frames(3);
		Character tower = System.Array.Find(GameObject.Find("Unit/Player").GetComponentsInChildren<Character>(), c => c.SummonKey == "S01");
		float x = tower.transform.parent.position.x;
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, x + 1.5f);
		Character other = InGame.Spawn("E01", UnitOwner.Enemy, x + 4);
		Engine.Frame();
		Random.seed = 0;	// draws 0.73: no critical
		tower.SendMessage("FireTargetedShot");
		TargetedBullet bullet = (TargetedBullet)Object.FindObjectOfType(typeof(TargetedBullet));
		// The bullet aims at the enemy's exact x.
		Assert.Equal(x + 1.5f, bullet.targetPosition.x);
		Engine.RunFor(0.4f);
		// It lands within 0.4 seconds for 10 and is destroyed.
		Assert.Equal(100 - 10, enemy.Hp);
		Assert.True(bullet == null);

		// The blowout is placed at the tower's x, 0.8 high.
		Blowout blowout = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Ammo/Blowout", typeof(GameObject)), new Vector3(x, 0.8f, 0), Quaternion.identity)).GetComponent<Blowout>();
		blowout.AttackPower = 20;
		Engine.RunFor(0.45f);
		Assert.Equal(90 - 20, enemy.Hp);
		// Within 0.45 seconds it hits both enemies, 1.5 and 4 away, for 20 each, and it is gone by
		// 0.55.
		Assert.Equal(100 - 20, other.Hp);
		Engine.RunFor(0.1f);
		Assert.True(blowout == null);
	}

	[Fact]
	public void ATideSweepsFromTheFrontmostUnitAndSpendsItsPowerOnTheUnitsItMeets()
	{
		InGame.Play();
		Engine.Frames(3);
		Character first = InGame.Spawn("E01", UnitOwner.Enemy, 6);
		Character second = InGame.Spawn("E01", UnitOwner.Enemy, 7);
		Rock(6.5f);
		Engine.Frame();
		foreach (string view in new[] { "Tide", "TwinsTide" })
		{
			Tide tide = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Ammo/" + view, typeof(GameObject)))).GetComponent<Tide>();
			tide.AttackPower = 75;
			Engine.Frame();
			// Each tide starts at x 3 and is destroyed within 0.5 seconds.
			Assert.Equal(3f, tide.transform.position.x, 1);
			Engine.RunFor(0.5f);
			Assert.True(tide == null);
		}
		// Power 75 is spent on the units met. The first tide puts all 75 into the first E01 (100
		// to 25). The second spends 25 finishing it and the remaining 50 on the next one (100 to
		// 50). The rock takes nothing.
		Assert.Equal(100 - 75 - 25, first.Hp);
		Assert.Equal(100 - 50, second.Hp);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void AFighterStrikesWhenItsSightMeetsAnEnemyAndCoolsDownForItsIntervalBeforeItStrikesAgain()
	{
		InGame.Play();
		Engine.Frames(3);
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, 12);
		// Hooked before the G01 spawn so that unit gets the Fighter graph.
		Units.FightFromNowOn();
		Character unit = InGame.Spawn("G01", UnitOwner.Player, 9);
		Engine.Frames(2);
		// Two frames after spawning, G01 walks toward the enemy three units away.
		Assert.Equal("Walk", unit.Fsm.ActiveStateName);
		Engine.RunFor(1f);
		Assert.Equal("Attack", unit.Fsm.ActiveStateName);
		// Within a second it meets the enemy and strikes for 12.
		Assert.Equal(100 - 12, enemy.Hp);
		Engine.RunFor(0.5f);
		Assert.Equal("Cool", unit.Fsm.ActiveStateName);
		Engine.RunFor(0.8f);
		Assert.Equal("Cool", unit.Fsm.ActiveStateName);
		Engine.RunFor(0.2f);
		// It cools from about 1.5 seconds, is still cooling at 2.3 and strikes again by 2.5, so
		// the interval is between 0.8 and 1.0 seconds.
		Assert.Equal("Attack", unit.Fsm.ActiveStateName);
		Assert.Equal(100 - 24, enemy.Hp);
	}

	[Fact]
	public void ASummonerAtItsMarkerCallsTheUnitsItsWaveListsUnderIt()
	{
		InGame.Play(1, 3);
		Engine.Frames(3);
		Character summoner = InGame.Units.UnitSpawn("E03", new Vector3(20, 0.3f, 0), UnitOwner.Enemy).GetComponentInChildren<Character>();
		Transform walker = summoner.transform.parent;
		GameObject marker = new GameObject("Marker");	// as the stage's scene holds it
		marker.layer = (int)CustomLayer.AllySight;
		marker.transform.position = walker.position - new Vector3(4, 0, 0);
		marker.AddComponent<Rigidbody>();
		// The marker sits 4 to the left of the summoner, with a Rigidbody and a trigger on the
		// AllySight layer.
		marker.AddComponent<BoxCollider>().isTrigger = true;
		marker.AddComponent<Marker>();
		Fsm fsm = summoner.Fsm.Fsm;
		CheckMarker check = fsm.AddState("Walk").AddTransition("SUMMON", "Summon").AddAction<CheckMarker>();
		check.gameObject = Units.Own(summoner);
		check.summoningEvent = new FsmEvent("SUMMON");
		fsm.AddState("Summon");
		fsm.AddGlobalTransition("WALK", "Walk");
		Engine.Frame();
		summoner.Fsm.SendEvent("WALK");
		// Moves the walker and runs two frames so the trigger contacts reach CheckMarker.
		void WalkBy(float dx) { walker.position += new Vector3(dx, 0, 0); Engine.Frames(2); }
		SummoningSpell spell = summoner.GetComponent<SummoningSpell>();
		Rock(walker.position.x - 4, CustomLayer.AllySight);
		spell.MarkerId = 1;
		// A summoner waiting for marker 1 walks past this marker and the rock without summoning.
		WalkBy(-4);
		Assert.Equal("Walk", summoner.Fsm.ActiveStateName);
		spell.MarkerId = 0;
		WalkBy(4);
		// With MarkerId 0 it leaves the marker and comes back onto it, which sends SUMMON.
		WalkBy(-4);
		Assert.Equal("Summon", summoner.Fsm.ActiveStateName);

		int enemies = InGame.Units.UnitCounter.EnemySpawnList.Count;
		summoner.SendMessage("Summon");	// at the summoning clip's event frame
		Engine.RunFor(0.35f);
		// The summoned units arrive over time: one more is counted within 0.35 seconds.
		Assert.Equal(enemies + 1, InGame.Units.UnitCounter.EnemySpawnList.Count);
		Engine.RunFor(0.3f);
		Character[] summoned = System.Array.FindAll(GameObject.Find("Unit/Enemy").GetComponentsInChildren<Character>(), c => c.transform.parent.position == walker.position);
		// By 0.65 seconds three characters stand at the walker's position: the summoner and two
		// E01, all on the enemy side.
		Assert.Equal(3, summoned.Length);
		Assert.All(summoned, c => Assert.Equal(UnitOwner.Enemy, c.UnitOwner));
		Assert.Equal(2, System.Array.FindAll(summoned, c => c.SummonKey == "E01").Length);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}
}

// The units' graphs (engine assets) as the tests build them.
static class Units
{
	/// <summary>
	/// Wraps the component's GameObject as the owner target an action acts on.
	/// </summary>
	public static FsmOwnerDefault Own(Component c) { return new FsmOwnerDefault { GameObject = c.gameObject }; }

	// Each unit's graph: it idles until GO_TO_HELL takes it to Death (GoToHell fades it out) or START_KNOCKDOWN to Knockdown.
	public static void Mortal(Character unit)
	{
		Fsm fsm = unit.Fsm.Fsm;
		fsm.AddState("Idle");
		fsm.AddState("Death").AddAction<GoToHell>().gameObject = Own(unit);
		fsm.AddState("Knockdown").AddAction<Knockback>().gameObject = Own(unit);
		// These global transitions let the damage events reach Death or Knockdown from any state.
		fsm.AddGlobalTransition(Unit.DEATH_EVENT_NAME, "Death");
		fsm.AddGlobalTransition(Unit.KNOCKDOWN_EVENT_NAME, "Knockdown");
	}

	// A fighter's graph beside Mortal's states: from Idle it walks its lane, facing the way it walks, until its sight meets an enemy, strikes or
	// shoots (the clip deals the damage or fires at its event frame), and cools down for its interval.
	public static void Fighter(Character unit)
	{
		Fsm fsm = unit.Fsm.Fsm;
		FsmState walk = fsm.AddState("Walk").AddTransition("COOL", "Cool");
		MoveCharacter move = walk.AddAction<MoveCharacter>();
		// The move acts on the parent that travels along the lane, and the Character gives it its
		// speed and direction.
		move.gameObject = Own(unit.transform.parent);
		move.characterObject = Own(unit);
		walk.AddAction<RefreshCharacterDirection>().gameObject = Own(unit);
		// In Walk, CheckTarget can send COOL, ATTACK or SHOOT.
		Check(walk, unit).cooldownEvent = new FsmEvent("COOL");
		FsmState attack = fsm.AddState("Attack").AddTransition("STRUCK", "Cool");
		PlayMeleeAttackAnimation play = attack.AddAction<PlayMeleeAttackAnimation>();
		play.gameObject = Own(unit);
		play.animName = "Attack";
		// The attack clip's end sends STRUCK into Cool, while the strike itself is dealt by
		// DoMeleeDamage on entry.
		play.finishEvent = new FsmEvent("STRUCK");
		SendMessageAction strike = attack.AddAction<SendMessageAction>();
		strike.gameObject = Own(unit);
		strike.method = "DoMeleeDamage";
		FsmState shoot = fsm.AddState("Shoot").AddTransition("SHOT", "Cool");
		PlayRangedAttackAnimation aim = shoot.AddAction<PlayRangedAttackAnimation>();
		aim.gameObject = Own(unit);
		aim.animName = "Attack";
		aim.finishEvent = new FsmEvent("SHOT");
		SendMessageAction fire = shoot.AddAction<SendMessageAction>();
		fire.gameObject = Own(unit);
		fire.method = "FireShot";
		FsmState cool = fsm.AddState("Cool").AddTransition("WALK", "Walk");
		cool.AddAction<CoolDownMeleeAttack>().gameObject = Own(unit);
		cool.AddAction<CoolDownRangedAttack>().gameObject = Own(unit);
		// Cool runs both cooldowns and returns to Walk when no target is left. An enemy still in
		// sight sends it back to Attack or Shoot.
		Check(cool, unit).noTargetsEvent = new FsmEvent("WALK");
		// The global FINISHED transition takes the unit to Walk once a state's actions have all
		// finished. This is how the unit leaves Idle, as the Walk state two frames after spawning
		// shows.
		fsm.AddGlobalTransition("FINISHED", "Walk");
	}

	// Each unit that UnitManager summons from now on fights.
	public static void FightFromNowOn()
	{
		// Only UnitSummon events are handled, so a summoned hero gets no Fighter graph. The
		// handler stays on UnitManager for the rest of the scene.
		InGame.Units.itemEventHandler += (type, sender, args) => { if (type == GameEventType.UnitSummon) Fighter((Character)args["Character"]); };
	}

	static CheckTarget Check(FsmState state, Character unit)
	{
		// Wires both the ATTACK and SHOOT transitions to the same CheckTarget and returns it, so
		// each caller can add the event its state needs.
		CheckTarget check = state.AddTransition("ATTACK", "Attack").AddAction<CheckTarget>();
		check.gameObject = Own(unit);
		check.meleeAttackEvent = new FsmEvent("ATTACK");
		state.AddTransition("SHOOT", "Shoot");
		check.rangedAttackEvent = new FsmEvent("SHOOT");
		return check;
	}
}
