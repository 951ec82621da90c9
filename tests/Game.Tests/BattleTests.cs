/*
 * Loads the InGame scene from its prefab and builds GameCore's PlayMakerFSM state graph in code,
 * then plays stages through the InGame helper. InGame.Load adds a one-shot Build handler to
 * Engine.LevelLoaded before Game.Load, so the prefab and graph exist as soon as the level arrives.
 * The same handler gives every summoned unit or hero the Mortal graph. GameCore's states run
 * CheckTutorial, LoadStage, Setup, StartInGame, InGame, EndGameResult and GameEnd in turn, each
 * reached by the event the state before it sends. SendMessageAction and NextFrameEvent are the two
 * small actions this graph and the unit graphs need beyond the game's own.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using ixrinia.belrivik.Data;
using UnityEngine;
using Xunit;

// PlayMaker's built-in Send Message, as GameCore's graph starts the stage banner and a strike's clip deals its damage.
public class SendMessageAction : FsmStateAction
{
	public FsmOwnerDefault gameObject;
	public string method;
	/// <summary>
	/// Finishes right after sending, so the state's other actions decide when it leaves.
	/// </summary>
	public override void OnEnter() { Fsm.GetOwnerDefaultTarget(gameObject).SendMessage(method); Finish(); }
}

// PlayMaker's built-in Next Frame Event, as GameCore's graph leaves the states whose actions never finish.
public class NextFrameEvent : FsmStateAction
{
	public string sendEvent;
	/// <summary>
	/// Sends the event on the first update after the state is entered, so the state moves on a
	/// frame later whatever its other actions are doing.
	/// </summary>
	public override void OnUpdate() { Fsm.Event(sendEvent); }
}

// The InGame scene as the scene would hold it (Scenes/InGame.prefab), and GameCore's FSM states as its graph runs them.
static class InGame
{
	/// <summary>
	/// Each access looks GameCore up by name, so after a reload these properties follow the new
	/// scene's object instead of a destroyed one.
	/// </summary>
	public static GameObject Core { get { return GameObject.Find("GameCore"); } }
	public static UnitManager Units { get { return Core.GetComponent<UnitManager>(); } }
	public static LevelManager Level { get { return Core.GetComponent<LevelManager>(); } }
	public static PlayMakerFSM Fsm { get { return Core.GetComponent<PlayMakerFSM>(); } }

	// A player who passed the tutorial plays the selected hero's current stage with these summons (auto heroes first).
	public static UserProfile Play(int dungeon = 1, int stage = 1, params string[] popups)
	{
		Game.Start();
		Manager.UserProfileManager.isPassedTutorial = true;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.CurrentDungeon = dungeon;
		profile.CurrentStage = stage;
		profile.SelectedArmy = new List<string> { "G01", "G02" };
		// Six summon slots. The first two fill the auto hero buttons (AutoHeroControl/Hero0
		// summons B02), the next two the summon buttons (SummonControl/Summon0 summons the third
		// key), and Lock marks an empty slot.
		profile.SelectedSummonArmy = new List<string> { "B02", "B03", "G01", "G02", "Lock", "Lock" };
		Load(popups);
		return profile;
	}

	public static void Load(params string[] popups)
	{
		// Build removes itself first, so it runs once per Load, on the level this Game.Load
		// brings, and leaves later scene loads alone.
		Engine.LevelLoaded += Build;
		void Build(string level)
		{
			Engine.LevelLoaded -= Build;
			// The prefab must hold GameCore, Timer and InGamePanel, because the graph and the
			// tests find them by name.
			Object.Instantiate(Resources.Load("Scenes/InGame", typeof(GameObject)));
			// Timer is passed so the StartInGame and EndGameResult actions can be pointed at the
			// stage timer.
			BuildGraph(Fsm.Fsm, GameObject.Find("Timer"));
			Units.itemEventHandler += (type, sender, args) =>
			{
				// Inside InGame the name Units means the property above, so global:: is needed to
				// reach the static Units class. The argument is read as Character, or as Hero when
				// the Character entry is null.
				if (type == GameEventType.UnitSummon || type == GameEventType.HeroSummon) global::Units.Mortal((Character)(args["Character"] ?? args["Hero"]));
			};
		}
		// The popup names go to Game.Load; tests that open ResultPopup, RevivePopup, PausePopup or
		// MessagePopup list them here.
		Game.Load("InGame", popups);
	}

	/// <summary>
	/// Returns the Character on the found object or a child. The tests use the Character's parent
	/// transform as the unit's position in its lane.
	/// </summary>
	public static Character Unit(string path) { return GameObject.Find(path).GetComponentInChildren<Character>(); }

	// Runs a won or lost stage to its result popup, shows it and confirms it (GameEnd then loads the next scene).
	public static void ConfirmResult()
	{
		// Seven seconds bring up the result popup, and the tap confirms it. Two more seconds reach
		// the Loading scene, and LoadNextScene plus a frame finishes the switch.
		Engine.RunFor(7f);
		Engine.Tap(GameObject.Find("ResultPopup(Clone)/okButton"));
		Engine.RunFor(2f);
		Manager.SceneManager.LoadNextScene();
		Engine.Frame();
	}

	// Wins the loaded stage as the battle does (U01 destroyed): EndGameResult advances the profile and processes the map
	// achievements; the result confirmed, the game goes on to the next scene.
	public static void Win()
	{
		// Three frames let GameCore's graph reach its InGame state, as the first battle test
		// asserts.
		Engine.Frames(3);
		Unit("Unit/Enemy/U01").DealDamage(100000f);
		// 1.2 seconds let the win register before the result is run out.
		Engine.RunFor(1.2f);
		ConfirmResult();
	}

	// A unit as UnitManager spawns its side's summons and waves (its lane's height and depth), moved along its lane to x.
	public static Character Spawn(string key, UnitOwner owner, float x)
	{
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
		// GetNextSpawnPosition gives this side's lane position for the definition.
		Transform unit = Units.UnitSpawn(def, Units.GetNextSpawnPosition(def, owner), owner, true).transform;
		// Only x is replaced, so the unit keeps its lane's height and depth.
		unit.position = new Vector3(x, unit.position.y, unit.position.z);
		return unit.GetComponentInChildren<Character>();
	}

	/// <summary>
	/// Returns the new action so its fields can be set in the same statement.
	/// </summary>
	static T Add<T>(FsmState state) where T : FsmStateAction, new() { return state.AddAction<T>(); }

	/// <summary>
	/// Every transition is named by the event that the state's actions send, so the strings in
	/// AddTransition and in the action fields must match.
	/// </summary>
	static void BuildGraph(HutongGames.PlayMaker.Fsm fsm, GameObject timer)
	{
		FsmOwnerDefault timerObject = new FsmOwnerDefault { GameObject = timer };
		// START_TUTORIAL is given to CheckTutorial but has no transition here, so START_INGAME is
		// the only event that moves this graph on.
		FsmState check = fsm.AddState("CheckTutorial").AddTransition("START_INGAME", "LoadStage");
		CheckTutorial checkTutorial = Add<CheckTutorial>(check);
		checkTutorial.startInGameEvent = new FsmEvent("START_INGAME");
		checkTutorial.startTutorialEvent = new FsmEvent("START_TUTORIAL");
		// The GameEnd state at the end reuses LoadStage with no event and no transition. The tests
		// see the Loading scene follow it.
		Add<LoadStage>(fsm.AddState("LoadStage").AddTransition("LOADED", "Setup")).sendEvent = new FsmEvent("LOADED");
		FsmState setup = fsm.AddState("Setup").AddTransition("SETUP_DONE", "StartInGame");
		Add<SummonSetup>(setup);
		Add<SkillSetup>(setup);
		Add<ItemSetup>(setup);
		// The three setup actions run on entry, and NextFrameEvent leaves a frame later.
		Add<NextFrameEvent>(setup).sendEvent = "SETUP_DONE";
		FsmState start = fsm.AddState("StartInGame").AddTransition("STARTED", "InGame");
		Add<StartInGame>(start).spawnTimerObject = timerObject;
		SendMessageAction banner = Add<SendMessageAction>(start);
		// The banner calls StartInGameEffect on InGamePanel; the first test sees it as a Stage 1
		// label that turns to Fight.
		banner.gameObject = global::Units.Own(GameObject.Find("InGamePanel").transform);
		banner.method = "StartInGameEffect";
		Add<NextFrameEvent>(start).sendEvent = "STARTED";
		// SummonControl and ItemControl run for the whole battle until GameCore/GAME_END.
		FsmState inGame = fsm.AddState("InGame").AddTransition("GameCore/GAME_END", "EndGameResult");
		Add<SummonControl>(inGame);
		Add<ItemControl>(inGame);
		FsmState end = fsm.AddState("EndGameResult").AddTransition("RESULT_CONFIRMED", "GameEnd");
		EndGameResult result = Add<EndGameResult>(end);
		result.spawnTimerObject = timerObject;
		// RESULT_CONFIRMED is sent once the result popup is confirmed; the win test finds GameEnd
		// active right after the ok tap.
		result.sendEvent = new FsmEvent("RESULT_CONFIRMED");
		Add<LoadStage>(fsm.AddState("GameEnd"));
	}
}

public class BattleTests
{
	[Fact]
	public void StartingAStageSpawnsThePortalsAndTheHeroAndShowsTheBanner()
	{
		UserProfile profile = InGame.Play();
		Engine.Frames(3);
		Assert.Equal("InGame", InGame.Fsm.ActiveStateName);
		Hero hero = InGame.Units.SummonedHero;
		// The hero object is expected under Unit/Player as Hero_Hero1.
		Assert.Same(hero, InGame.Unit("Unit/Player/Hero_Hero1"));
		Assert.Equal(500f, hero.MaxHp);
		Assert.Equal("HEROSP01", hero.SpDef[0].Key);
		Assert.Equal(1000f, InGame.Unit("Unit/Player/PortalA").Hp);
		// U01 is the enemy unit whose destruction wins the stage. The portals and U01 start at
		// 1000 hp.
		Assert.Equal("PortalA", Manager.EnvUnitConfig.BaseDef.Key);
		Assert.Equal(1000f, InGame.Unit("Unit/Enemy/U01").MaxHp);
		// MP starts at 10 and may grow a little over three frames, hence the range.
		Assert.InRange(MPGenerator.PlayerMP, 10f, 10.2f);
		UILabel banner = GameObject.Find("InGamePanel/messageLabel").GetComponent<UILabel>();
		Assert.Equal(Localization.instance.Get("txt_Stage") + " 1", banner.text);
		Engine.RunFor(2.5f);
		Assert.Equal(Localization.instance.Get("txt_Fight"), banner.text);
	}

	[Fact]
	public void MPGrowsUpToCapacityAndTheMPButtonLevelsUpTheGenerator()
	{
		InGame.Play();
		Engine.Frames(3);
		MPGenerator generator = InGame.Core.GetComponent<MPGenerator>();
		GameObject button = GameObject.Find("InGamePanel/MPButton");
		// From about 10, five seconds add about 10, so level 0 gives roughly 2 MP a second.
		Engine.RunFor(5f);
		Assert.InRange(MPGenerator.PlayerMP, 19.5f, 20.5f);
		// At about 20 MP the tap is refused and the level stays 0.
		Engine.Tap(button);
		Assert.Equal(0, generator.CurrentMPLevel);
		Engine.RunFor(20f);
		// Twenty more seconds fill MP up to the level 0 capacity of 50.
		Assert.Equal(50f, MPGenerator.PlayerMP);
		Engine.Tap(button);
		Assert.Equal(1, generator.CurrentMPLevel);
		// At 50 the tap levels up and leaves 20, so the level-up costs 30. Level 1 then grows 3 a
		// second, holds up to 100 and needs 60 for the next level.
		Assert.Equal(20f, MPGenerator.PlayerMP);
		Assert.Equal(3.0, generator.GenMPRate);
		Assert.Equal(100.0, generator.Capacity);
		Assert.Equal(60.0, generator.RequireMP);
	}

	[Fact]
	public void ASummonTakesMPStartsTheCooldownAndSpawnsInItsLane()
	{
		InGame.Play();
		Engine.Frames(3);
		SummonButton g01 = GameObject.Find("SummonControl/Summon0").GetComponent<SummonButton>();
		// A frame lets the button see the new MP. MP is read only after that frame because it
		// keeps growing, and the summon is expected to take exactly 10.
		MPGenerator.PlayerMP = 40f;
		Engine.Frame();
		float mp = MPGenerator.PlayerMP;
		Engine.Tap(g01.gameObject);
		// The first summon here is named Summon_02_G01 and the next one Summon_03_G01.
		Character unit = InGame.Unit("Unit/Player/Summon_02_G01");
		Assert.Equal("G01", unit.SummonKey);
		Assert.NotNull(GameObject.Find("summonEffect(Clone)(Clone)"));
		Assert.Equal(mp - 10f, MPGenerator.PlayerMP, 2);
		// The unit's lane, taken from its parent transform, is expected about 0.36 high.
		Assert.InRange(unit.transform.parent.position.y, 0.31f, 0.41f);
		Assert.True(g01.FilledButton.filling);
		Engine.RunFor(3f);
		Engine.Tap(g01.gameObject);
		// Three seconds into the cooldown the button still refuses. After 5.5 seconds it accepts
		// again, so G01's cooldown lies between 3 and 5.5 seconds.
		Assert.Null(GameObject.Find("Summon_03_G01"));
		Engine.RunFor(2.5f);
		Engine.Tap(g01.gameObject);
		Assert.NotNull(GameObject.Find("Unit/Player/Summon_03_G01"));
	}

	// A device whose language writes decimals with a comma reads the game's summon interval as the file writes it.
	[Fact]
	public void TheSummonIntervalReadsAsWrittenUnderADecimalComma()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// Under de-DE a dot is a group separator, so a parse under the current culture would read
		// "2.5" as 25. The test expects 2.5 in the summonInterval FSM variable.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Game.Start();
			Manager.UserProfileManager.isPassedTutorial = true;
			// G01 is the only summon and B02 is the first auto hero.
			Manager.UserProfileManager.GetSelectedProfile().SelectedSummonArmy = new List<string> { "B02", "B03", "G01", "Lock", "Lock", "Lock" };
			// The config value is overwritten before the scene loads, so the stage reads it as the
			// file writes it.
			Manager.GameConfig.GetDefinitionByInternalKey("game").AttributeMap["summonCoolDownTime"] = "2.5";
			InGame.Load();
			Engine.Frames(3);
			Assert.Equal(2.5f, InGame.Fsm.FsmVariables.GetFsmFloat("summonInterval").Value);

			// the auto hero's button fills again in that time once its hero falls
			SummonButton b02 = GameObject.Find("AutoHeroControl/Hero0").GetComponent<SummonButton>();
			MPGenerator.PlayerMP = 45f;
			Engine.Frame();
			Engine.Tap(b02.gameObject);
			Engine.RunFor(1f);
			InGame.Unit("Unit/Player/Summon_02_B02").DealDamage(100000f);
			// The hero dies one second after the summon. One second after the death the button
			// still fills, and three seconds after it the button is ready, which agrees with 2.5.
			Engine.RunFor(1f);
			Assert.True(b02.FilledButton.filling);
			Engine.RunFor(2f);
			Assert.False(b02.FilledButton.filling);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void SummonsAreRefusedWithoutMPAndARestrictedHeroComesOnce()
	{
		InGame.Play();
		Engine.Frames(3);
		SummonButton b02 = GameObject.Find("AutoHeroControl/Hero0").GetComponent<SummonButton>();
		Engine.Tap(b02.gameObject);
		// Without enough MP the tap summons nothing, and the spawn list keeps the two entries it
		// had.
		Assert.Equal(2, InGame.Units.UnitCounter.PlayerSpawnList.Count);
		MPGenerator.PlayerMP = 45f;
		Engine.Frame();
		Engine.Tap(b02.gameObject);
		Hero b02Hero = (Hero)InGame.Unit("Unit/Player/Summon_02_B02");
		// The auto hero is expected to have no life regeneration.
		Assert.Equal(0f, b02Hero.LifeRegenRate);
		Engine.RunFor(1f);
		Engine.Tap(b02.gameObject);
		// A second tap a second later adds nothing. B02 stays blocked while it lives, while B03
		// can still be summoned.
		Assert.Equal(3, InGame.Units.UnitCounter.PlayerSpawnList.Count);
		Assert.False(InGame.Units.AbleSummonUnit("B02"));
		Assert.True(InGame.Units.AbleSummonUnit("B03"));

		b02Hero.DealDamage(100000f);
		Engine.RunFor(2f);
		// Two seconds after its death the button is still filling and refuses the tap.
		Assert.True(b02.FilledButton.filling);
		Engine.Tap(b02.gameObject);
		Assert.Null(GameObject.Find("Unit/Player/Summon_03_B02"));
		// RemainTime plus 0.1 seconds is enough for the button to accept, and the hero comes back
		// as Summon_03_B02.
		Engine.RunFor(b02.FilledButton.RemainTime + 0.1f);
		Engine.Tap(b02.gameObject);
		Assert.NotNull(GameObject.Find("Unit/Player/Summon_03_B02"));
	}

	[Fact]
	public void ASummonedAllyAndAWaveEnemyInAnotherLaneMeetAndFightUntilOneDies()
	{
		UserProfile profile = InGame.Play();
		profile.SelectedSummonArmy[2] = "G04";	// the first summon button: it walks the MID lane; the first wave's E01 come along the FRONT lane
		Engine.Frames(3);
		// Hooked before the tap, so units summoned from here on get the Fighter graph.
		Units.FightFromNowOn();
		MPGenerator.PlayerMP = 40f;
		Engine.Frame();
		Engine.Tap(GameObject.Find("SummonControl/Summon0"));
		Character ally = InGame.Unit("Unit/Player/Summon_02_G04");
		Engine.RunFor(3.5f);
		Character enemy = InGame.Unit("Unit/Enemy/Wave01_01_E01");
		object dead = null;
		ally.unitDeadEvent += s => dead = s;
		enemy.unitDeadEvent += s => dead = s;
		// They are expected to be hurt first while their centres are more than 1 apart, so units
		// in different lanes meet body to body.
		Assert.True(GapWhenFirstHurt(ally, enemy) > 1f);
		Engine.RunFor(30f);
		Assert.NotNull(dead);
		// Whichever did not die is expected alive and hurt by at least 10.
		Character survivor = dead == (object)ally ? enemy : ally;
		Assert.InRange(survivor.Hp, 1f, survivor.MaxHp - 10);
	}

	// Runs until the enemy first hurts the unit, and answers how far apart their centres (bodies 1 wide) then stand.
	static float GapWhenFirstHurt(Character unit, Character enemy)
	{
		// Steps 0.1 second at a time for at most 20 seconds, and stops as soon as the unit's hp
		// drops below its maximum.
		for (float t = 0f; t < 20f && unit.Hp == unit.MaxHp; t += 0.1f)
			Engine.RunFor(0.1f);
		return Mathf.Abs(unit.transform.position.x - enemy.transform.position.x);
	}

	// Shots leave the shooter's body and meet bodies in every lane: a summoned G02 (BACK lane) hits the wave's E01
	// (FRONT) far from the hero, and Hero2 (below the lanes) and the wave's E02 (BACK) hit each other.
	[Fact]
	public void ShotsMeetEnemiesInOtherLanes()
	{
		// Restarts the game for a stage with Hero2 selected and G02 as the first summon.
		Hero Battle(int dungeon, int stage)
		{
			Game.Start();
			Manager.UserProfileManager.isPassedTutorial = true;
			Manager.UserProfileManager.SetSelectedHero("Hero2");
			UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
			profile.CurrentDungeon = dungeon;
			profile.CurrentStage = stage;
			profile.SelectedSummonArmy = new List<string> { "B02", "B03", "G02", "Lock", "Lock", "Lock" };
			InGame.Load();
			Engine.Frames(3);
			Units.FightFromNowOn();
			// FightFromNowOn reacts only to UnitSummon, so the hero is given the Fighter graph
			// here directly.
			Units.Fighter(InGame.Units.SummonedHero);
			return InGame.Units.SummonedHero;
		}

		Battle(1, 1);
		MPGenerator.PlayerMP = 40f;
		Engine.Frame();
		Engine.Tap(GameObject.Find("SummonControl/Summon0"));
		Character archer = InGame.Unit("Unit/Player/Summon_02_G02");
		Engine.RunFor(3f);
		Character enemy = InGame.Unit("Unit/Enemy/Wave01_01_E01");
		Engine.RunFor(30f);
		// The BACK lane archer is expected 0.2 to 0.5 above the FRONT lane E01.
		Assert.InRange(archer.transform.position.y - enemy.transform.position.y, 0.2f, 0.5f);
		Assert.InRange(enemy.Hp, 1f, 99f);
		// After 30 seconds E01 is hurt but alive and still beyond x 10.
		Assert.True(enemy.transform.position.x > 10f);

		// the hero walks ahead of its portal to meet the E02s of dungeon 1's fifth stage
		Hero hero = Battle(1, 5);
		GameObject right = HeroTests.Button("Right", Character.Direction.Right);
		// Holding the Right button for 17 seconds walks the hero ahead of its portal.
		Engine.Press(right, true);
		Engine.RunFor(17f);
		Engine.Press(right, false);
		enemy = InGame.Unit("Unit/Enemy/Wave01_01_E02");
		Assert.True(GapWhenFirstHurt(hero, enemy) > 1f);
		// The BACK lane E02 is expected more than 0.3 above the hero.
		Assert.True(enemy.transform.position.y - hero.transform.position.y > 0.3f);
		Engine.RunFor(5f);
		Assert.True(enemy.Hp < 100f);
		Assert.InRange(hero.Hp, 1f, hero.MaxHp - 10);
	}

	[Fact]
	public void WavesSpawnOneASecondAndTheCriticalWaveWaitsForFewEnemies()
	{
		InGame.Play();
		Engine.Frames(3);
		WaveResolver waves = InGame.Core.GetComponent<WaveResolver>();
		Engine.RunFor(2.8f);
		// The first wave's first E01 appears between 2.8 and 3.2 seconds, and the second one a
		// second later.
		Assert.Null(GameObject.Find("Wave01_01_E01"));
		Engine.RunFor(0.4f);
		Assert.NotNull(GameObject.Find("Unit/Enemy/Wave01_01_E01"));
		Assert.Null(GameObject.Find("Wave01_02_E01"));
		Engine.RunFor(1f);
		Assert.NotNull(GameObject.Find("Unit/Enemy/Wave01_02_E01"));
		Engine.RunFor(20f);
		// The second wave waits while both first wave enemies live, and still waits three seconds
		// after one of them dies.
		Assert.Null(GameObject.Find("Wave02_01_E01"));
		InGame.Unit("Wave01_01_E01").DealDamage(1000f);
		Engine.RunFor(3f);
		Assert.Null(GameObject.Find("Wave02_01_E01"));
		InGame.Unit("Wave01_02_E01").DealDamage(1000f);
		Engine.RunFor(2.5f);
		// After the last kill the second wave arrives between 2.5 and 3.5 seconds later.
		Assert.Null(GameObject.Find("Wave02_01_E01"));
		Engine.RunFor(1f);
		Assert.NotNull(GameObject.Find("Unit/Enemy/Wave02_01_E01"));
		Assert.False(waves.IsFinishWave);
		Engine.RunFor(3f);
		Assert.NotNull(GameObject.Find("Wave02_03_E02"));
		// IsFinishWave turns true only once the last of the second wave's three enemies has
		// spawned.
		Assert.True(waves.IsFinishWave);
	}

	[Fact]
	public void DestroyingU01WinsAndTheResultCreditsTheAwardAndAdvancesToTheMap()
	{
		UserProfile profile = InGame.Play(1, 1, "ResultPopup");
		Engine.Frames(3);
		int coins = profile.Coins;
		InGame.Unit("Unit/Enemy/U01").DealDamage(100000f);
		Engine.RunFor(1.2f);
		Assert.Equal(PlayerWinLose.Win, InGame.Level.PlayerWinLose);
		Engine.RunFor(4f);
		// About five seconds after the win the graph is in EndGameResult.
		Assert.Equal("EndGameResult", InGame.Fsm.ActiveStateName);
		Engine.RunFor(2.5f);
		// The 100 coin award and the move to stage 2 happen before the popup is confirmed.
		Assert.Equal(coins + 100, profile.Coins);
		Assert.Equal(2, profile.CurrentStage);
		Engine.Tap(GameObject.Find("ResultPopup(Clone)/okButton"));
		Assert.Equal("GameEnd", InGame.Fsm.ActiveStateName);
		Engine.RunFor(2f);
		// GameEnd leads to the Loading scene, and LoadNextScene goes on to the Map.
		Assert.Equal("Loading", Application.loadedLevelName);
		Manager.SceneManager.LoadNextScene();
		Engine.Frame();
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void ARevivePotionBringsTheHeroBackInvincibleAndKnocksTheEnemiesBack()
	{
		UserProfile profile = InGame.Play(1, 1, "RevivePopup");
		profile.Gems = 2;
		profile.InGameItemQty["RI01"] = 1;
		Engine.Frames(3);
		Engine.RunFor(3.5f);
		Character enemy = InGame.Unit("Unit/Enemy/Wave01_01_E01");
		Hero hero = InGame.Units.SummonedHero;
		hero.DealDamage(100000f);
		// With a revive potion in stock, the hero's death stops time and opens RevivePopup asking
		// about one potion.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(string.Format(Localization.instance.Get("txt_ReviveMsg"), 1), GameObject.Find("RevivePopup(Clone)/message").GetComponent<UILabel>().text);
		Engine.RunFor(0.5f);
		// The enemy's lane position is taken before the revival so the knockback can be measured.
		float x = enemy.transform.parent.position.x;
		Engine.Tap(GameObject.Find("RevivePopup(Clone)/Window/okButton"));
		Assert.Equal(1f, Time.timeScale);
		// The potion is spent, and the hero returns at full hp with an InvincibleBuff.
		Assert.Equal(0, profile.InGameItemQty["RI01"]);
		Assert.Equal(hero.MaxHp, hero.Hp);
		Assert.NotNull(hero.GetComponent<InvincibleBuff>());
		Engine.RunFor(0.6f);
		// Within 0.6 seconds the enemy has been pushed right, away from the hero.
		Assert.True(enemy.transform.parent.position.x > x);
		Assert.Equal(PlayerWinLose.Normal, InGame.Level.PlayerWinLose);
	}

	[Fact]
	public void TheHeroDyingWithoutGemsForARevivalLosesWithoutAward()
	{
		UserProfile profile = InGame.Play(1, 1, "ResultPopup", "RevivePopup");
		profile.Gems = 2;
		Engine.Frames(3);
		InGame.Units.SummonedHero.DealDamage(100000f);
		// With two gems and no potion no revival is offered, and time keeps running.
		Assert.Equal(1f, Time.timeScale);
		Engine.RunFor(1.2f);
		Assert.Equal(PlayerWinLose.Lose, InGame.Level.PlayerWinLose);
		InGame.ConfirmResult();
		// A loss pays nothing, leaves the gems and stage as they were, and goes back to the Map.
		Assert.Equal(0, profile.Coins);
		Assert.Equal(2, profile.Gems);
		Assert.Equal(1, profile.CurrentStage);
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void TheLastWaveKilledWinsAndAReplayGetsTheReplayShareOfTheAward()
	{
		UserProfile profile = InGame.Play(1, 1, "ResultPopup");
		// Progress 3 marks stage 1 as already cleared, so this win is a replay.
		profile.LevelProgress[1] = 3;
		Engine.Frames(3);
		WaveResolver waves = InGame.Core.GetComponent<WaveResolver>();
		Engine.RunFor(4.5f);
		InGame.Unit("Wave01_01_E01").DealDamage(1000f);
		InGame.Unit("Wave01_02_E01").DealDamage(1000f);
		Engine.RunFor(12f);
		Assert.True(waves.IsFinishWave);
		// The wave two enemies are killed one at a time, and the stage stays undecided until the
		// last of them dies.
		foreach (string enemy in new[] { "Wave02_01_E01", "Wave02_02_E01", "Wave02_03_E02" })
		{
			Assert.Equal(PlayerWinLose.Normal, InGame.Level.PlayerWinLose);
			InGame.Unit(enemy).DealDamage(1000f);
			Engine.RunFor(1.2f);
		}
		Assert.Equal(PlayerWinLose.Win, InGame.Level.PlayerWinLose);
		InGame.ConfirmResult();
		// The fresh profile had 0 coins, so the replay pays 50 where a first clear pays 100.
		Assert.Equal(50, profile.Coins);
	}

	[Fact]
	public void WinningTheLastStageOfTheLastDungeonEndsTheGameAndEachReplayPaysTheReplayAward()
	{
		UserProfile profile = InGame.Play(2, 20, "ResultPopup");
		// Progress 20 with stage 20 makes this the first clear of the last stage.
		profile.LevelProgress[2] = 20;
		InGame.Win();
		Assert.True(profile.IsGameEnded);
		// The first clear pays 880 coins and 13 gems, ends the game and opens the Ending scene.
		Assert.Equal(880, profile.Coins);
		Assert.Equal(13, profile.Gems);
		Assert.Equal("Ending", Application.loadedLevelName);

		for (int replay = 1; replay <= 2; replay++)
		{
			// Each replay starts from the Map, where MapPoint-40 carries the current icon.
			MapPanel map = MenuJobsTests.MapScene();
			Engine.RunFor(3);
			Assert.Equal("MapPoint-40", System.Array.Find(map.pointGroup.GetComponentsInChildren<UIEnhancedImageButton>(), p => p.normalSprite == "icon_current").name);
			InGame.Load("ResultPopup");
			InGame.Win();
			// Each replay adds 440 coins and no gems, and progress stays 21.
			Assert.Equal(880 + 440 * replay, profile.Coins);
			Assert.Equal(13, profile.Gems);
			Assert.Equal(21, profile.LevelProgress[2]);
		}
	}

	// levelB001 and level001 both hold level 1: asked in turn, each starts with its own settings.
	[Fact]
	public void ABonusStageAndTheMainStageOfItsLevelStartInTurnWithTheirOwnSettings()
	{
		UserProfile profile = InGame.Play(1, 1);
		Engine.Frame();
		Assert.Equal(10f, MPGenerator.PlayerMP);
		// Progress 3 opens the bonus point.
		profile.LevelProgress[1] = 3;
		MapPanel map = MenuJobsTests.MapScene();
		Engine.RunFor(3);
		// Tapping the third map point selects the bonus stage and sets MPLevel 2.
		Engine.Tap(map.pointGroup.GetComponentsInChildren<MapPoint>()[2].gameObject);
		Assert.Equal(2, profile.MPLevel);
		InGame.Load("ResultPopup");
		Engine.Frame();
		// The bonus stage starts with 30 MP and a 120 second limit, not the main stage's 10 MP and
		// 0.
		Assert.Equal(30f, MPGenerator.PlayerMP);
		Assert.Equal(120f, GameObject.Find("Timer").GetComponent<GameTimer>().TimeLimit);
		InGame.Win();
		// The cleared bonus level is recorded as level 1.
		Assert.Equal(new[] { 1 }, profile.BounsStages);
		Manager.UserProfileManager.SetSelectedHero("Hero2");
		// Switching heroes gives another profile, which then plays level 1's main stage.
		profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.CurrentDungeon = 1;
		profile.CurrentStage = 1;
		InGame.Load();
		Engine.Frame();
		Assert.Equal(10f, MPGenerator.PlayerMP);
		Assert.Equal(0f, GameObject.Find("Timer").GetComponent<GameTimer>().TimeLimit);
		Engine.RunFor(8f);
		// The main stage's own waves run: after 8 seconds Wave01_02 is there and Wave01_03 is not
		// yet.
		Assert.NotNull(GameObject.Find("Wave01_02_E01"));
		Assert.Null(GameObject.Find("Wave01_03_E01"));
	}

	[Fact]
	public void WithoutAPotionTheRevivalIsBoughtWithGemsAndCancellingItLetsTheHeroDie()
	{
		UserProfile profile = InGame.Play(1, 1, "RevivePopup");
		profile.Gems = 7;
		Engine.Frames(3);
		Hero hero = InGame.Units.SummonedHero;
		hero.DealDamage(100000f);
		Engine.RunFor(0.5f);
		Engine.Tap(GameObject.Find("RevivePopup(Clone)/Window/okButton"));
		// Without a potion the revival costs 5 gems (7 to 2), and the potion count stays 0.
		Assert.Equal(2, profile.Gems);
		Assert.Equal(0, profile.InGameItemQty["RI01"]);
		Assert.Equal(hero.MaxHp, hero.Hp);
		Engine.RunFor(5.5f);
		// The invincibility is gone 5.5 seconds after the revival.
		Assert.Null(hero.GetComponent<InvincibleBuff>());
		profile.Gems = 7;
		hero.DealDamage(100000f);
		Engine.RunFor(0.5f);
		Engine.Tap(GameObject.Find("RevivePopup(Clone)/Window/cancelButton"));
		Assert.Equal(1f, Time.timeScale);
		Engine.RunFor(1.2f);
		Assert.Equal(PlayerWinLose.Lose, InGame.Level.PlayerWinLose);
		// Cancelling resumes time and lets the hero die, and no gems are taken.
		Assert.Equal(7, profile.Gems);
	}

	// A popup still opening when the hero falls leaves no room for the revival: the hero dies once the game goes on.
	[Fact]
	public void TheHeroFallingWhileAnotherPopupOpensDiesOnceTheGameGoesOn()
	{
		UserProfile profile = InGame.Play(1, 1, "RevivePopup", "PausePopup", "MessagePopup");
		profile.InGameItemQty["RI01"] = 1;
		Engine.Frames(3);
		Engine.Tap(GameObject.Find("InGamePanel/PauseButton"));
		InGame.Units.SummonedHero.DealDamage(100000f);
		Engine.RunFor(0.5f);
		Assert.Null(GameObject.Find("RevivePopup(Clone)"));
		Engine.Tap(GameObject.Find("PausePopup(Clone)/Window/continueButton"));
		Engine.RunFor(1.2f);
		Assert.Equal(PlayerWinLose.Lose, InGame.Level.PlayerWinLose);
		// The potion is left unspent.
		Assert.Equal(1, profile.InGameItemQty["RI01"]);
	}

	static PausePopup Pause()
	{
		Engine.Tap(GameObject.Find("InGamePanel/PauseButton"));
		Engine.RunFor(0.5f);
		// Half a second lets the popup open before it is found by type.
		return (PausePopup)Object.FindObjectOfType(typeof(PausePopup));
	}

	[Fact]
	public void PauseStopsTimeShowsTheBannerAndContinueResumes()
	{
		InGame.Play(1, 1, "PausePopup", "MessagePopup");
		Engine.Frames(3);
		PausePopup popup = Pause();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(InGame.Level.isGamePaused());
		// Opening the pause popup asks for a banner ad, and its failure is expected in Engine.Log.
		Assert.Contains("Error: Banner ad failed to load: no ads", Engine.Log);
		Engine.Tap(popup.transform.Find("Window/continueButton").gameObject);
		Assert.Equal(1f, Time.timeScale);
		Engine.RunFor(0.5f);
		// Half a second after continue, the popup has been destroyed.
		Assert.True(popup == null);
	}

	[Fact]
	public void TheStageTimerLeavesOutTheTimeItWasPaused()
	{
		InGame.Play();
		Engine.Frames(3);
		GameTimer timer = GameObject.Find("Timer").GetComponent<GameTimer>();
		Engine.RunFor(2f);
		// The first PauseTimer call stops the timer and the second resumes it. The reading taken
		// while stopped is expected again after the 5 unpaused seconds, to two places.
		timer.PauseTimer();
		float paused = timer.GetTimeBaseOnSecond();
		Engine.RunFor(5f);
		timer.PauseTimer();
		Assert.Equal(paused, timer.GetTimeBaseOnSecond(), 2);
	}

	[Fact]
	public void TheCameraFollowsTheHeroInTheMapAndTheHomeAlertShowsWhileTheHeroIsFar()
	{
		InGame.Play();
		Engine.Frames(3);
		Transform camera = GameObject.Find("Camera").transform;
		Transform hero = InGame.Units.SummonedHero.transform.parent;
		UISprite alert = GameObject.Find("InGamePanel/HomeAlert").GetComponent<UISprite>();
		Character portal = InGame.Units.HomePortal;
		// The camera starts at x 5.
		Assert.Equal(5f, camera.position.x, 1);
		portal.DealDamage(1f);
		// Damage to the portal while the hero is near raises no alert.
		Assert.False(alert.enabled);
		hero.position = new Vector3(12f, hero.position.y, hero.position.z);
		Engine.RunFor(3f);
		// With the hero at x 12 the camera settles at 14.
		Assert.Equal(14f, camera.position.x, 1);
		portal.DealDamage(1f);
		Assert.True(alert.enabled);
		Engine.RunFor(2.5f);
		Assert.True(alert.enabled);
		Engine.RunFor(0.6f);
		// Far from home, portal damage shows the alert for more than 2.5 seconds, and it is gone
		// by 3.1.
		Assert.False(alert.enabled);
		hero.position = new Vector3(30f, hero.position.y, hero.position.z);
		Engine.RunFor(3f);
		// With the hero at x 30 the camera stops at 29.
		Assert.Equal(29f, camera.position.x, 1);
	}

	static void Confirm(PausePopup popup, string button)
	{
		// Taps a pause menu button and waits for the MessagePopup it opens. Confirming that popup
		// is followed by 2 seconds for the Loading scene.
		Engine.Tap(popup.transform.Find("Window/" + button).gameObject);
		Engine.RunFor(0.5f);
		Engine.Tap(GameObject.Find("MessagePopup(Clone)/Window/okButton"));
		Engine.RunFor(2f);
	}

	[Fact]
	public void PauseRestartsTheStageOrExitsToTheMapOrBackToOptions()
	{
		InGame.Play(1, 1, "PausePopup", "MessagePopup");
		Engine.Frames(3);
		Confirm(Pause(), "restartButton");
		Assert.Equal(1f, Time.timeScale);
		// Restart goes through Loading back to InGame, with time running again.
		Assert.Equal("Loading", Application.loadedLevelName);
		Manager.SceneManager.LoadNextScene();
		Engine.Frame();
		Assert.Equal("InGame", Application.loadedLevelName);

		// The scene was rebuilt, so Load attaches the prefab and graph again.
		InGame.Load("PausePopup", "MessagePopup");
		Engine.Frames(3);
		Confirm(Pause(), "exitButton");
		Manager.SceneManager.LoadNextScene();
		Engine.Frame();
		Assert.Equal("Map", Application.loadedLevelName);

		Game.Load("Options");
		// A stage entered from Options through PlayGame returns to Options when exited.
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
		Engine.RunFor(2f);
		InGame.Load("PausePopup", "MessagePopup");
		Engine.Frames(3);
		Confirm(Pause(), "exitButton");
		Manager.SceneManager.LoadNextScene();
		Engine.Frame();
		Assert.Equal("Options", Application.loadedLevelName);
	}
}
