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
		RangedAttack ranged = archer.GetComponent<RangedAttack>();
		ranged.bulletPrefabs = new[] { (GameObject)Resources.Load("Prefabs/Ammo/Arrow", typeof(GameObject)) };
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
		power.bulletPrefabs = new[] { (GameObject)Resources.Load("Prefabs/Ammo/Blast", typeof(GameObject)) };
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
		Character archer = Units.Spawn("G02", UnitOwner.Player, 3);
		Character enemy = Units.Spawn("E01", UnitOwner.Enemy, 6);
		Character other = Units.Spawn("E01", UnitOwner.Enemy, 7);
		archer.BodyCollider.enabled = false;
		Units.See(archer, enemy);
		RangedAttack ranged = archer.GetComponent<RangedAttack>();
		ranged.bulletPrefabs = new[] { (GameObject)Resources.Load("Prefabs/Ammo/TargetedBullet", typeof(GameObject)) };
		archer.SendMessage("FireTargetedShot");
		TargetedBullet bullet = (TargetedBullet)Object.FindObjectOfType(typeof(TargetedBullet));
		Assert.Equal(new Vector2(6, 0.3f), bullet.targetPosition);
		Engine.RunFor(0.4f);
		Assert.Equal(100 - 12, enemy.Hp);
		Assert.True(bullet == null);

		Blowout blowout = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Ammo/Blowout", typeof(GameObject)), new Vector3(3, 0.8f, 0), Quaternion.identity)).GetComponent<Blowout>();
		blowout.AttackPower = 20;
		Engine.RunFor(0.45f);
		Assert.Equal(88 - 20, enemy.Hp);
		Assert.Equal(100 - 20, other.Hp);
		Engine.RunFor(0.1f);
		Assert.True(blowout == null);
	}
}

// Units as UnitManager configures them. Their trigger colliders are off and the tests send the contacts the
// engine would: the Unity stand-in has no layer collision matrix, so a sight would touch its own body.
static class Units
{
	public static Character Spawn(string key, UnitOwner owner, float x)
	{
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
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
		Manager.ArmyUnitConfig.SetupConfig(def, c, owner == UnitOwner.Player ? 1 : -1);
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
