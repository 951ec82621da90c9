using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using ixrinia.belrivik.Data;
using UnityEngine;
using Xunit;

// Combat: the FSM actions a unit's graph runs and the methods its animations call at their event frames.
public class CombatTests
{
	[Fact]
	public void AHeroStrikesAnEnemyUntilItDiesAndGoes()
	{
		Game.Start();
		Character hero = Units.Spawn("Hero1", UnitOwner.Player, 3);
		Character enemy = Units.Spawn("E01", UnitOwner.Enemy, 4);
		Units.See(hero, enemy);
		Fsm fsm = hero.Fsm.Fsm;
		CheckTarget check = fsm.AddState("Check").AddTransition("ATTACK", "Attack").AddAction<CheckTarget>();
		check.gameObject = Units.Own(hero);
		check.meleeAttackEvent = new FsmEvent("ATTACK");
		PlayMeleeAttackAnimation play = fsm.AddState("Attack").AddAction<PlayMeleeAttackAnimation>();
		play.gameObject = Units.Own(hero);
		play.animName = "Attack";
		Units.Mortal(enemy);
		object dead = null, gone = null;
		enemy.unitDeadEvent += s => dead = s;
		enemy.unitDestroyEvent += s => gone = s;
		Engine.Frame();
		Assert.Equal("Attack", hero.Fsm.ActiveStateName);
		Assert.True(hero.GetComponent<exSpriteAnimation>().IsPlaying("Attack00"));

		hero.SendMessage("DoMeleeDamage");
		Assert.Equal(100 - 30, enemy.Hp);
		Assert.False(hero.GetComponent<MeleeAttack>().CanAttack);
		enemy.Hp = 20;
		hero.SendMessage("DoMeleeDamage");
		Assert.Equal("Death", enemy.Fsm.ActiveStateName);
		Assert.Same(enemy, dead);
		Assert.Null(gone);
		Engine.RunFor(1.1f);
		Assert.Same(enemy, gone);
		Assert.True(enemy == null);
	}

	[Fact]
	public void DefenceTakesFromTheDamageAndACriticalDoublesItAndKnocksBack()
	{
		Game.Start();
		Character hero = Units.Spawn("Hero1", UnitOwner.Player, 3);
		Character enemy = Units.Spawn("E01", UnitOwner.Enemy, 4);
		Units.See(hero, enemy);
		Units.Mortal(enemy);
		Engine.Frame();
		enemy.Defense = 10;
		hero.SendMessage("DoMeleeDamage");
		Assert.Equal(100 - 20, enemy.Hp);
		enemy.Defense = 30;
		hero.SendMessage("DoMeleeDamage");
		Assert.Equal(80, enemy.Hp);
		Assert.Equal("Idle", enemy.Fsm.ActiveStateName);

		enemy.Defense = 0;
		hero.GetComponent<MeleeAttack>().CriticalRate = 1;
		float x = enemy.transform.parent.position.x;
		hero.SendMessage("DoMeleeDamage");
		Assert.Equal(80 - 60, enemy.Hp);
		Assert.Equal("Knockdown", enemy.Fsm.ActiveStateName);
		Engine.RunFor(1f);
		Assert.InRange(enemy.transform.parent.position.x - x, 1f, 1.25f);
	}

	[Fact]
	public void AHealerHealsOneWoundedAllyACastUpToItsMaxHp()
	{
		Game.Start();
		Character healer = Units.Spawn("G03", UnitOwner.Player, 3);
		Character first = Units.Spawn("G01", UnitOwner.Player, 4);
		Character second = Units.Spawn("G04", UnitOwner.Player, 4.5f);
		Units.See(healer, first);
		Units.See(healer, second);
		HealingSpell spell = healer.GetComponent<HealingSpell>();
		Assert.False(spell.NeedToUse);
		first.Hp = 115;
		second.Hp = 50;
		Assert.True(spell.NeedToUse);
		healer.SendMessage("Heal");
		Assert.Equal(120, first.Hp);
		Assert.Equal(50, second.Hp);
		healer.SendMessage("Heal");
		Assert.Equal(50 + 12, second.Hp);
	}

	[Fact]
	public void AShotFliesToTheFirstEnemyAndExplodes()
	{
		Game.Start();
		Character archer = Units.Spawn("G02", UnitOwner.Player, 3);
		Character enemy = Units.Spawn("E01", UnitOwner.Enemy, 5);
		archer.BodyCollider.enabled = false;	// no layer matrix: the arrow leaves from inside its archer
		archer.SendMessage("FireShot");
		OffsetBullet arrow = (OffsetBullet)Object.FindObjectOfType(typeof(OffsetBullet));
		Assert.Equal(Character.Direction.Right, arrow.FlyingDirection);
		Engine.RunFor(0.1f);
		Assert.Equal(100, enemy.Hp);
		Engine.RunFor(0.2f);
		Assert.Equal(100 - 12, enemy.Hp);
		Assert.True(arrow == null);
	}

	[Fact]
	public void APowerAttackSplitsItsPowerAndItsBlastStopsAtTheFirstEnemy()
	{
		Game.Start();
		Character hero = Units.Spawn("Hero3", UnitOwner.Player, 3);
		Character near = Units.Spawn("E01", UnitOwner.Enemy, 4);
		Character far = Units.Spawn("E01", UnitOwner.Enemy, 5);
		Units.See(hero, near);
		Units.See(hero, far);
		PowerAttack power = hero.GetComponent<PowerAttack>();
		Assert.True(power.NeedToUse);
		hero.SendMessage("DoPowerDamage");
		Assert.Equal(100 - 15, near.Hp);
		Assert.Equal(100 - 15, far.Hp);
		Assert.False(power.NeedToUse);

		hero.BodyCollider.enabled = false;
		hero.SendMessage("FirePowerShot");
		Engine.RunFor(0.5f);
		Assert.Equal(85 - 30, near.Hp);
		Assert.Equal(85, far.Hp);
		Assert.Null(Object.FindObjectOfType(typeof(Blast)));
	}

	[Fact]
	public void ATargetedShotFliesToItsTargetAndABlowoutHitsAllItCoversWhileItLasts()
	{
		Game.Start();
		Character tower = Units.Spawn("S01", UnitOwner.Player, 3);
		Character enemy = Units.Spawn("E01", UnitOwner.Enemy, 6);
		Character other = Units.Spawn("E01", UnitOwner.Enemy, 7);
		tower.BodyCollider.enabled = false;
		Units.See(tower, enemy);
		Random.seed = 0;	// draws 0.73: no critical
		tower.SendMessage("FireTargetedShot");
		TargetedBullet bullet = (TargetedBullet)Object.FindObjectOfType(typeof(TargetedBullet));
		Assert.Equal(new Vector2(6, 0.3f), bullet.targetPosition);
		Engine.RunFor(0.4f);
		Assert.Equal(100 - 10, enemy.Hp);
		Assert.True(bullet == null);

		Blowout blowout = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Ammo/Blowout", typeof(GameObject)), new Vector3(3, 0.8f, 0), Quaternion.identity)).GetComponent<Blowout>();
		blowout.AttackPower = 20;
		Engine.RunFor(0.45f);
		Assert.Equal(90 - 20, enemy.Hp);
		Assert.Equal(100 - 20, other.Hp);
		Engine.RunFor(0.1f);
		Assert.True(blowout == null);
	}

	[Fact]
	public void ATideSweepsFromTheFrontmostUnitAndSpendsItsPowerOnTheUnitsItMeets()
	{
		InGame.Play();
		Units.BlindAll();
		Engine.Frames(3);
		InGame.Units.SummonedHero.BodyCollider.enabled = false;	// no layer matrix: the tide rises on the hero
		Character first = InGame.Units.UnitSpawn("E01", new Vector3(6, 0.3f, 0), UnitOwner.Enemy).GetComponentInChildren<Character>();
		Character second = InGame.Units.UnitSpawn("E01", new Vector3(7, 0.3f, 0), UnitOwner.Enemy).GetComponentInChildren<Character>();
		Engine.Frame();
		foreach (string view in new[] { "Tide", "TwinsTide" })
		{
			Tide tide = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Ammo/" + view, typeof(GameObject)))).GetComponent<Tide>();
			tide.AttackPower = 75;
			Engine.Frame();
			Assert.Equal(3f, tide.transform.position.x, 1);
			Engine.RunFor(0.5f);
			Assert.True(tide == null);
		}
		Assert.Equal(100 - 75 - 25, first.Hp);
		Assert.Equal(100 - 50, second.Hp);
	}

	[Fact]
	public void AnAttackerCoolsDownForItsIntervalBeforeItStrikesAgain()
	{
		Game.Start();
		Character hero = Units.Spawn("Hero1", UnitOwner.Player, 3);
		Character enemy = Units.Spawn("E01", UnitOwner.Enemy, 4);
		Units.See(hero, enemy);
		Fsm fsm = hero.Fsm.Fsm;
		CheckTarget check = fsm.AddState("Check").AddTransition("ATTACK", "Attack").AddTransition("COOL", "Cool").AddAction<CheckTarget>();
		check.gameObject = Units.Own(hero);
		check.meleeAttackEvent = new FsmEvent("ATTACK");
		check.cooldownEvent = new FsmEvent("COOL");
		PlayMeleeAttackAnimation play = fsm.AddState("Attack").AddTransition("STRUCK", "Check").AddAction<PlayMeleeAttackAnimation>();
		play.gameObject = Units.Own(hero);
		play.animName = "Attack";
		FsmState cool = fsm.AddState("Cool").AddTransition("ATTACK", "Attack");
		cool.AddAction<CoolDownMeleeAttack>().gameObject = Units.Own(hero);
		CheckTarget again = cool.AddAction<CheckTarget>();
		again.gameObject = Units.Own(hero);
		again.meleeAttackEvent = new FsmEvent("ATTACK");
		Engine.Frame();
		hero.SendMessage("DoMeleeDamage");
		hero.Fsm.SendEvent("STRUCK");
		Assert.Equal("Cool", hero.Fsm.ActiveStateName);
		Engine.RunFor(0.9f);
		Assert.Equal("Cool", hero.Fsm.ActiveStateName);
		Engine.RunFor(0.2f);
		Assert.Equal("Attack", hero.Fsm.ActiveStateName);
	}
}

// Units as UnitManager configures them. Their trigger colliders are off and the tests send the contacts the
// engine would: the Unity stand-in has no layer collision matrix, so a sight would touch its own body.
static class Units
{
	public static Character Spawn(string key, UnitOwner owner, float x)
	{
		IConfiguration config = Manager.ArmyUnitConfig.IsUnitKey(key) ? (IConfiguration)Manager.ArmyUnitConfig : Manager.EnvUnitConfig;
		Definition def = ((Configuration)config).GetDefinitionByInternalKey(key);
		string view = owner == UnitOwner.Enemy ? UnitManager.RESOURCE_ENEMY_DIR + (def.GetAttributeValue("resourceName") ?? key) : UnitManager.RESOURCE_ARMY_DIR + "001/" + key;
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(view, typeof(GameObject)));
		go.name = key;
		go.transform.position = new Vector3(x, 0.3f, 0);
		Character c = go.GetComponentInChildren<Character>();
		c.SummonKey = key;
		c.SummonName = key;
		c.UnitOwner = owner;
		c.UnitType = (UnitType)System.Enum.Parse(typeof(UnitType), def.GetAttributeValue("unitType"));
		c.GameMode = GamePlayMode.PVE;
		if (c is Hero) ((Hero)c).HeroKey = key;
		config.SetupConfig(def, c, owner == UnitOwner.Player ? 1 : -1);
		Blind(c);
		return c;
	}

	public static void Blind(Unit unit)
	{
		foreach (BoxCollider b in unit.transform.parent.GetComponentsInChildren<BoxCollider>()) if (b.isTrigger) b.enabled = false;
	}

	// The stage's units as they are summoned.
	public static void BlindAll()
	{
		InGame.Units.itemEventHandler += (type, sender, args) =>
		{
			if (type == GameEventType.UnitSummon || type == GameEventType.HeroSummon) Blind((Unit)(args["Character"] ?? args["Hero"]));
		};
	}

	public static FsmOwnerDefault Own(Component c) { return new FsmOwnerDefault { GameObject = c.gameObject }; }

	// The unit's sight (or the given trigger) touches the target's body.
	public static void See(Component unit, Unit target, string sight = "Colliders/Sight")
	{
		unit.transform.Find(sight).SendMessage("OnTriggerEnter", target.BodyCollider);
	}

	// A graph that idles, goes to hell on GO_TO_HELL and is knocked back on START_KNOCKDOWN.
	public static void Mortal(Character unit)
	{
		Fsm fsm = unit.Fsm.Fsm;
		fsm.AddState("Idle");
		fsm.AddState("Death").AddAction<GoToHell>().gameObject = Own(unit);
		fsm.AddState("Knockdown").AddAction<Knockback>().gameObject = Own(unit);
		fsm.AddGlobalTransition(Unit.DEATH_EVENT_NAME, "Death");
		fsm.AddGlobalTransition(Unit.KNOCKDOWN_EVENT_NAME, "Knockdown");
	}
}
