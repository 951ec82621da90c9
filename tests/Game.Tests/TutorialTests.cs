/*
 * Plays the tutorial by taps, key presses and direct damage, and checks each step of the tutorial
 * graph, skipping a replay, and the Map button that starts it. Loads registers a handler that
 * builds the Tutorial prefab and adds the tutorial's states to GameCore's graph when the wanted
 * level loads. Next then moves the graph on by tapping the dialog's Next button, and Kill does so
 * by dealing damage; both run frames so the graph can react.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// The tutorial: GameCore's graph shows each section's dialogs, checks each step the player takes, and ends in Map.
public class TutorialTests
{
	[Fact]
	public void ThePlayerIsTakenThroughEachStepAndTheTutorialEndsInMap()
	{
		Start("Tutorial");
		TutorialManager tutorial = (TutorialManager)Object.FindObjectOfType(typeof(TutorialManager));
		Hero hero = InGame.Units.SummonedHero;
		Assert.Equal("Popup", InGame.Fsm.ActiveStateName);
		// The first two dialogs each wait for Next, and the second one leads into Checking with
		// HERO_MOVE.
		Assert.Equal(Localization.instance.Get("txt_Tutorial01"), Dialog().text);
		Next();
		Assert.Equal(Localization.instance.Get("txt_Tutorial02"), Dialog().text);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.HERO_MOVE, tutorial.tutorialChecking);
		Assert.Equal("Checking", InGame.Fsm.ActiveStateName);

		// The hero is moved to x = 7 through its parent, and two frames let the check notice the
		// move and bring on the T0_T01 enemy.
		hero.transform.parent.position = new Vector3(7, 0.3f, 0);	// its graph walks it right
		Engine.Frames(2);
		Assert.Equal(TutorialManager.TutorialChecking.ENEMY_COMING, tutorial.tutorialChecking);
		Assert.Equal("T0_T01", tutorial.enemy.SummonName);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.KILL_ENEMY, tutorial.tutorialChecking);
		Transform walker = hero.transform.parent;
		walker.position = new Vector3(tutorial.enemy.transform.parent.position.x - 1, walker.position.y, walker.position.z);	// walked up to T01
		Engine.Frames(2);
		for (int strike = 0; strike < 3; strike++) hero.SendMessage("DoMeleeDamage");	// each at its clip's event frame
		Engine.Frames(2);
		// Three melee hits on the enemy one unit away move the step on to ENEMY_ATTACK, and a
		// 10-point hit on the hero then shows the next dialog.
		Assert.Equal(TutorialManager.TutorialChecking.ENEMY_ATTACK, tutorial.tutorialChecking);
		hero.DealDamage(10);
		Engine.Frames(2);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.SKILL_ATTACK, tutorial.tutorialChecking);
		Engine.Tap(GameObject.Find("Skill01"));
		Assert.Equal(TutorialManager.TutorialChecking.DROP_COINS, tutorial.tutorialChecking);
		Kill(tutorial.enemy);
		Assert.Equal("Coins", tutorial.dropItem.ItemDef.Key);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.SUMMON_ALLY, tutorial.tutorialChecking);
		Engine.Tap(GameObject.Find("Summon01"));
		Assert.Equal("G01", tutorial.ally.SummonKey);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.DROP_MP, tutorial.tutorialChecking);
		Kill(tutorial.enemy);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.PICK_ITEM, tutorial.tutorialChecking);
		Engine.Tap(tutorial.dropItem.gameObject);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.USE_ITEM, tutorial.tutorialChecking);
		// Tapping ItemButton07 after the pickup must raise the player's MP by exactly 30.
		float mp = MPGenerator.PlayerMP;
		Engine.Tap(GameObject.Find("ItemButton07"));
		Assert.Equal(mp + 30, MPGenerator.PlayerMP);
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.MP_LEVEL_UP, tutorial.tutorialChecking);
		Engine.Tap(GameObject.Find("PopCorn"));
		Next();
		Assert.Equal(TutorialManager.TutorialChecking.DESTROY_PORTA, tutorial.tutorialChecking);
		// Destroying the enemy portal shows the last dialog. Its Next sets both tutorial flags,
		// ends the active tutorial and, after two seconds, loads Map.
		Kill(InGame.Units.EnemyPortal);
		Assert.Equal(Localization.instance.Get("txt_Tutorial11"), Dialog().text);
		Next();
		Assert.Equal(1, PlayerPrefs.GetInt("PassedTutorial"));
		Assert.Equal(1, PlayerPrefs.GetInt("FinishedTutorial"));
		Assert.False(Manager.UserProfileManager.ActiveTutorial);
		Engine.RunFor(2f);
		Assert.Equal("Map", Application.loadedLevelName);

		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();	// the next battle, with an MP potion in a slot
		profile.SlotItemKey[0] = new List<string> { "CI04" };
		profile.InGameItemQty["CI04"] = 1;
		// In an ordinary battle, the CI04 potion in the first slot must give the same 30 MP.
		InGame.Load();
		Engine.Frames(4);
		mp = MPGenerator.PlayerMP;
		Engine.Tap(GameObject.Find("ItemControl/Item0"));
		Assert.Equal(mp + 30, MPGenerator.PlayerMP);
	}

	[Fact]
	public void APlayerWhoPassedItCanSkipItsReplayBackToOptions()
	{
		Game.Start();
		Manager.UserProfileManager.isPassedTutorial = true;
		Game.Load("Options", "MessagePopup");
		Manager.UserProfileManager.ActiveTutorial = true;
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
		// The handler is registered before any frame runs, so it is in place when the loading
		// screen moves on to InGame. The popup root lets that scene show the skip message that
		// Escape brings up.
		Loads("InGame", true);
		Engine.RunFor(2f);
		Assert.Equal("Popup", InGame.Fsm.ActiveStateName);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frames(2);
		Assert.True(InGame.Level.isGamePaused());
		Engine.RunFor(1f);
		Engine.Tap(Manager.PopupManager.GetPopupByType(PopupType.Massage).GetComponentInChildren<PopupConfirm>().gameObject);
		Engine.RunFor(2f);
		Assert.False(Manager.UserProfileManager.ActiveTutorial);
		Assert.Equal("Options", Application.loadedLevelName);
	}

	[Fact]
	public void TheTutorialButtonAsksAndLoadsTheTutorialScene()
	{
		Game.Start();
		Game.Load("Map", "MessagePopup");
		// The BoxCollider gives the tap something to hit. The confirm popup is kept so it can be
		// tapped after the Tutorial load is registered.
		Engine.Tap(new GameObject("Tutorial", typeof(BoxCollider)).AddComponent<TutorialButton>().gameObject);
		MessagePopup ask = (MessagePopup)Manager.PopupManager.GetPopupByType(PopupType.Massage);
		Loads("Tutorial");
		Engine.RunFor(1f);
		Engine.Tap(ask.GetComponentInChildren<PopupConfirm>().gameObject);
		Engine.RunFor(2f);
		Assert.Equal("Tutorial", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(TutorialManager)));
	}

	static void Start(string level)
	{
		// Loads must come before Game.Load so the tutorial objects are built on that load, and
		// three frames let the graph reach its first dialog.
		Game.Start();
		Loads(level);
		Game.Load(level);
		Engine.Frames(3);
	}

	// The Loading scene holds a LoadingScene; the given level holds the Tutorial scene's objects (and a PopupRoot).
	static void Loads(string level, bool popupRoot = false)
	{
		// Game.Levels adds a LoadingScene whenever Loading loads, which carries loads made through
		// the loading screen on to the next scene. This handler builds only for the wanted level,
		// and it stays subscribed.
		Game.Levels();
		Engine.LevelLoaded += l =>
		{
			if (l != level) return;
			Build(l);
			if (popupRoot) new GameObject(PopupManager.POPUP_ROOT_NAME).AddComponent<PopupRoot>().preloadPopupList = new[] { ((GameObject)Resources.Load("Popup/MessagePopup", typeof(GameObject))).GetComponent<PopupController>() };
		};
	}

	static UILabel Dialog() { return GameObject.Find("Dialog/Message").GetComponent<UILabel>(); }

	static void Next()
	{
		Engine.Tap(GameObject.Find("Dialog/Next"));
		Engine.Frames(2);
	}

	// As the hero's attacks would.
	static void Kill(Character unit)
	{
		unit.DealDamage(10000);
		Engine.Frames(2);
	}

	// The Tutorial scene (Scenes/Tutorial.prefab) and GameCore's graph as it runs the tutorial.
	static void Build(string level)
	{
		Object.Instantiate(Resources.Load("Scenes/Tutorial", typeof(GameObject)));
		FsmOwnerDefault core = Units.Own(InGame.Core.transform);
		Fsm fsm = InGame.Fsm.Fsm;
		// The first three states form a chain, each moving on by its own event. NextFrameEvent
		// sends SETUP_DONE a frame after setup, which leads to Popup.
		fsm.AddState("CheckTutorial").AddTransition("START_TUTORIAL", "LoadTutorialStage").AddAction<CheckTutorial>().startTutorialEvent = new FsmEvent("START_TUTORIAL");
		LoadTutorialStage load = fsm.AddState("LoadTutorialStage").AddTransition("LOADED", "TutorialSetup").AddAction<LoadTutorialStage>();
		load.gameCoreObject = core;
		load.sendEvent = new FsmEvent("LOADED");
		FsmState setup = fsm.AddState("TutorialSetup").AddTransition("SETUP_DONE", "Popup");
		TutorialSetup tutorialSetup = setup.AddAction<TutorialSetup>();
		tutorialSetup.ownerDefault = core;
		tutorialSetup.tutorialManObj = new FsmOwnerDefault { GameObject = (GameObject)Resources.Load("Prefabs/Tutorial/TutorialManager", typeof(GameObject)) };
		setup.AddAction<NextFrameEvent>().sendEvent = "SETUP_DONE";
		// Popup goes to Checking on CHECK or to End on END. Checking goes back to Popup on SHOW
		// and loops back into itself on CHECK.
		TutorialPopupControl popup = fsm.AddState("Popup").AddTransition("CHECK", "Checking").AddTransition("END", "End").AddAction<TutorialPopupControl>();
		popup.ownerDefault = core;
		popup.checkEvent = new FsmEvent("CHECK");
		popup.endTutorial = new FsmEvent("END");
		FsmState checking = fsm.AddState("Checking").AddTransition("SHOW", "Popup").AddTransition("CHECK", "Checking");
		TutorialCheckingControl check = checking.AddAction<TutorialCheckingControl>();
		check.ownerDefault = core;
		check.showDialogEvent = new FsmEvent("SHOW");
		check.checkingEvent = new FsmEvent("CHECK");
		SummonControl summon = checking.AddAction<SummonControl>();
		summon.UnitManagerObject = core;
		summon.tutorialMode = true;
		fsm.AddState("End").AddAction<EndTutorial>().ownerDefault = core;
		InGame.Units.itemEventHandler += (type, sender, args) =>
		{
			// The unit comes from the Character argument, or from the Hero argument when Character
			// is null.
			if (type == GameEventType.UnitSummon || type == GameEventType.HeroSummon) Units.Mortal((Character)(args["Character"] ?? args["Hero"]));
		};
	}
}
