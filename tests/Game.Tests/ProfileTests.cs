/*
 * These tests cover hero profiles at two levels. The first is UserProfile objects saved to and
 * read back from per-hero PlayerPrefs keys such as Hero1_LevelProgress and Hero1_CoinTotal. The
 * second is the Profile scene's UserProfilePanel, which Profile builds with three hero images,
 * status labels and buttons. Pick, Click and Answer drive the panel and the message popup by
 * tapping objects; Click and Answer are also used by the option tests. Progress is saved as
 * dungeon,stage pairs, and reading it back picks the furthest dungeon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Hero profiles: saving and loading, choosing a hero on the Profile screen with the welcome gift, resetting a hero.
public class ProfileTests
{
	/// <summary>
	/// The path is relative to c's transform. A path that is not found gives null, and .gameObject
	/// then throws.
	/// </summary>
	public static void Click(Component c, string path) { Engine.Tap(c.transform.Find(path).gameObject); }

	// The Profile scene: its SoundControl and the UserProfilePanel with three hero images, status labels and buttons.
	static UserProfilePanel Profile()
	{
		Game.Load("Profile", "MessagePopup");
		new GameObject("SoundControl").AddComponent<SoundControl>();
		GameObject go = new GameObject("UserProfilePanel");
		// The panel stays inactive until its images, labels and buttons are set, so its activation
		// code sees them.
		go.SetActive(false);
		UserProfilePanel panel = go.AddComponent<UserProfilePanel>();
		GameObject[] heroes = new GameObject[3];
		UILabel[] status = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			heroes[i] = new GameObject("hero" + i);
			heroes[i].transform.parent = go.transform;
			heroes[i].AddComponent<TweenPosition>();
			// Each hero image holds a child PlayMakerFSM, and the hero's TweenPosition moves the
			// image when the selection changes.
			new GameObject("fsm").AddComponent<PlayMakerFSM>().transform.parent = heroes[i].transform;
			status[i] = new GameObject("status" + i).AddComponent<UILabel>();
		}
		// The inner Set's result is the target of the outer one, so both heroImages and statusText
		// end up on the panel.
		UpgradeTests.Set(UpgradeTests.Set(panel, "heroImages", heroes), "statusText", status);
		foreach (string b in new[] { "backButton", "continueButton", "leftButton", "rightButton", "resetButton" })
			go.transform.Find(b).gameObject.AddComponent<UIButtonEventDispatcher>().gameObject.AddComponent<BoxCollider>();
		go.SetActive(true);
		// One frame lets the panel run its start code, which can give the welcome gift and open a
		// popup.
		Engine.Frame();
		return panel;
	}

	static string Name(UserProfilePanel panel) { return panel.transform.Find("heroNameLb").GetComponent<UILabel>().text; }

	// The hero's maxLife, attackDamage and rangeAtkDamage as the status labels show them.
	static string Status() { return string.Join(",", new[] { 0, 1, 2 }.Select(i => GameObject.Find("status" + i).GetComponent<UILabel>().text)); }

	// The scene's button for this hero, tapped.
	static void Pick(UserProfilePanel panel, int hero)
	{
		// Buttons are named SelectHero1 to SelectHero3 for hero indices 0 to 2, and summonIndex is
		// the zero-based index.
		SelectHeroButton button = new GameObject("SelectHero" + (hero + 1), typeof(BoxCollider)).AddComponent<SelectHeroButton>();
		button.summonIndex = hero;
		button.userProfilePanel = panel;
		Engine.Tap(button.gameObject);
	}

	// Waits for the message popup to open, then presses one of its buttons.
	public static void Answer(string button)
	{
		// The first half second lets the popup open before its button is tapped; the second lets
		// it close.
		Engine.RunFor(0.5f);
		Click(Manager.PopupManager.GetPopupByType(PopupType.Massage), "Window/" + button);
		Engine.RunFor(0.5f);
	}

	[Fact]
	public void AdvanceAndSaveKeepTheHerosProgressAndCoins()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// One Advance from dungeon 1 stage 1 is saved as the pair "1,2": dungeon 1, stage 2.
		profile.Advance();
		profile.SaveUserProfile();
		Assert.Equal("1,2", PlayerPrefs.GetString("Hero1_LevelProgress"));
		profile.Coins += 150;
		// Coins are saved by SaveCoinsGem, apart from SaveUserProfile, and are stored as a string.
		profile.SaveCoinsGem();
		Assert.Equal("150", PlayerPrefs.GetString("Hero1_CoinTotal"));
		// A new UserProfile reads the saved keys back, so this checks the storage rather than the
		// object in memory.
		UserProfile loaded = new UserProfile(Manager.UserProfileManager, "Hero1");
		Assert.Equal(2, loaded.CurrentStage);
		Assert.Equal(150, loaded.Coins);
	}

	[Fact]
	public void SavedUnitAndSupportLevelsLoadBack()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.AllArmyLevel["G01"] = Manager.ArmyUnitConfig.GetSpecificLevel("G01", 2);
		// MPLevel comes from the mpGeneratorLevel support entry and reads back as 2.
		profile.AllSupportLevel["mpGeneratorLevel"] = Manager.GameConfig.GetSpecificLevel("mpGeneratorLevel", 2);
		profile.SaveUserProfile();
		profile.ReloadUserProfile();
		Assert.Equal("2", profile.AllArmyLevel["G01"].LevelNum);
		Assert.Equal(2, profile.MPLevel);
	}

	[Fact]
	public void AdvancePastADungeonsLastStageOpensTheNextAndTheLastEndsTheGame()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// Twenty advances finish dungeon 1. The progress keeps the pair 1,21 for it, adds 2,1, and
		// NewDungeon marks dungeon 2.
		for (int i = 0; i < 20; i++) profile.Advance();
		Assert.Equal(2, profile.CurrentDungeon);
		Assert.Equal(1, profile.CurrentStage);
		Assert.Equal("2", PlayerPrefs.GetString("Hero1_NewDungeon"));
		Assert.Equal("1,21,2,1", PlayerPrefs.GetString("Hero1_LevelProgress"));
		for (int i = 0; i < 20; i++) profile.Advance();
		// Twenty more reach dungeon 2's last stage and end the game, with CurrentStage staying at
		// 20 rather than going on.
		Assert.True(profile.IsGameEnded);
		Assert.Equal(2, profile.CurrentDungeon);
		Assert.Equal(20, profile.CurrentStage);
		// A replayed early stage of a finished dungeon goes on to that dungeon's next stage.
		profile.CurrentDungeon = 1;
		profile.CurrentStage = 3;
		profile.Advance();
		Assert.Equal(1, profile.CurrentDungeon);
		Assert.Equal(4, profile.CurrentStage);
	}

	[Theory]
	[InlineData("2,1,1,4", 2, 1)]
	[InlineData("1,4,2", 1, 1)]
	public void TheSavedProgressPicksTheFurthestDungeon(string progress, int dungeon, int stage)
	{
		Game.Start();
		PlayerPrefs.SetString("Hero1_LevelProgress", progress);
		UserProfile profile = new UserProfile(Manager.UserProfileManager, "Hero1");
		Assert.Equal(dungeon, profile.CurrentDungeon);
		Assert.Equal(stage, profile.CurrentStage);
	}

	[Fact]
	public void TheBonusStageIsRecordedAndItsPresetReplacesHeroArmyAndMP()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// Dungeon -10 is the bonus dungeon. Advancing on stages 1 and 2 records both in
		// BounsStages, which survive the restart.
		profile.CurrentDungeon = -10;
		profile.Advance();
		profile.CurrentStage = 2;
		profile.Advance();
		Game.Start(restart: true);
		profile = Manager.UserProfileManager.GetSelectedProfile();
		Assert.Equal(new[] { 1, 2 }, profile.BounsStages);
		// The preset for dungeon -10 stage 1 replaces the hero level, the hero's army level, the
		// summon list and the MP level.
		profile.LoadPresetUserProfile(-10, 1);
		Assert.Equal(2, profile.HeroLevel);
		Assert.Equal("2", profile.AllArmyLevel[profile.IngameHeroKey].LevelNum);
		Assert.Equal(new[] { "Lock", "Lock", "G01", "G02", "Lock", "Lock", "Lock" }, profile.SelectedSummonArmy);
		Assert.Equal(2, profile.MPLevel);
	}

	[Fact]
	public void OpeningTheProfileGivesTheWelcomeGiftOnce()
	{
		Game.Start();
		// The MessagePopup view assigns no image background: its field stays empty, as in Unity.
		MessagePopup view = ((GameObject)Resources.Load("Popup/MessagePopup", typeof(GameObject))).GetComponent<MessagePopup>();
		typeof(MessagePopup).GetField("imageBG", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(view, null);
		UserProfilePanel panel = Profile();
		// The first opening gives the gift: the WelcomeGift flag, 10 gems and a popup, which
		// Escape then closes without leaving Profile.
		Assert.Equal("1", PlayerPrefs.GetString("WelcomeGift"));
		Assert.Equal("10", PlayerPrefs.GetString("GemTotal"));
		Assert.Equal("索尔", Name(panel));
		Assert.True(Manager.PopupManager.IsShowing);
		Engine.RunFor(0.5f);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(0.5f);
		Assert.False(Manager.PopupManager.IsShowing);
		Assert.Equal("Profile", Application.loadedLevelName);
		// A second opening gives nothing more: the gems stay at 10 and no popup shows.
		Profile();
		Assert.Equal("10", PlayerPrefs.GetString("GemTotal"));
		Assert.False(Manager.PopupManager.IsShowing);
	}

	[Fact]
	public void HeroButtonsAndArrowsChooseTheHeroAndContinueTakesIt()
	{
		Game.Start();
		UserProfilePanel panel = Profile();
		Pick(panel, 2);
		Assert.Equal("Hero3", PlayerPrefs.GetString("SelectedHero"));
		Assert.Equal("芙蕾雅", Name(panel));
		// Status shows each hero's own values, such as 500,30,30 for Hero3 against 500,30,0 for
		// Hero1.
		Assert.Equal("500,30,30", Status());
		Click(panel, "rightButton");
		Click(panel, "rightButton");
		Assert.Equal("Hero1", PlayerPrefs.GetString("SelectedHero"));
		Assert.Equal("索尔", Name(panel));
		Assert.Equal("500,30,0", Status());
		// 1.1 s passes before each left click, letting the previous move finish.
		Engine.RunFor(1.1f);
		Click(panel, "leftButton");
		Engine.RunFor(1.1f);
		Click(panel, "leftButton");
		Assert.Equal("Hero2", PlayerPrefs.GetString("SelectedHero"));
		Assert.Equal("500,0,30", Status());
		Pick(panel, 2);
		List<string> levels = Game.Levels();
		// Continue keeps the picked Hero3 and goes through Loading to InGame.
		Click(panel, "continueButton");
		Engine.RunFor(2);
		Assert.Equal("Hero3", PlayerPrefs.GetString("SelectedHero"));
		Assert.Equal(new[] { "Loading", "InGame" }, levels);
	}

	[Fact]
	public void ResettingTheHeroOnTheProfileRestoresItsDefaults()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.Coins = 500;
		profile.Advance();
		profile.SelectedArmy.Add("G01");
		profile.SaveUserProfile();
		UserProfilePanel panel = Profile();
		// The welcome gift popup is answered first, so the reset's own popup is the one that the
		// second Answer reaches.
		Answer("okButton");
		Click(panel, "rightButton");
		// Picking index 0 selects Hero1, the hero whose saved keys are checked.
		Pick(panel, 0);
		Click(panel, "resetButton");
		Answer("okButton");
		Assert.Equal("0", PlayerPrefs.GetString("Hero1_CoinTotal"));
		// Reset deletes the progress key rather than writing a default, and writes 0 coins and a
		// locked first summon slot.
		Assert.False(PlayerPrefs.HasKey("Hero1_LevelProgress"));
		Assert.Equal("Lock", PlayerPrefs.GetString("Hero1_SummonList00"));
		Assert.Equal(0, Manager.UserProfileManager.GetSelectedProfile().Coins);
	}

	[Fact]
	public void ResetButtonAsksFirstAndCancelKeepsTheHero()
	{
		Game.Start();
		Game.Load("Profile", "MessagePopup");
		new GameObject("SoundControl").AddComponent<SoundControl>();
		Manager.UserProfileManager.SetSelectedHero("Hero2");
		PlayerPrefs.SetString("Hero2_CoinTotal", "300");
		ResetButton reset = new GameObject("ResetButton", typeof(BoxCollider)).AddComponent<ResetButton>();
		Engine.Tap(reset.gameObject);
		// Cancel leaves the 300 coins, and the same button followed by OK resets them to 0.
		Answer("cancelButton");
		Assert.Equal("300", PlayerPrefs.GetString("Hero2_CoinTotal"));
		Engine.Tap(reset.gameObject);
		Answer("okButton");
		Assert.Equal("0", PlayerPrefs.GetString("Hero2_CoinTotal"));
	}
}
