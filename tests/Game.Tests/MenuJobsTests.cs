using System;
using UnityEngine;
using Xunit;

public class MenuJobsTests
{
	// Builds a scene object holding T; each named child field gets these components before it wakes, as the scene would hold them.
	static T Scene<T>(string name, params string[] dispatchers) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		foreach (string child in dispatchers) go.transform.Find(child).gameObject.AddComponent<UIButtonEventDispatcher>();
		go.SetActive(true);
		return c;
	}

	static void Click(Component c, string child)
	{
		c.transform.Find(child).gameObject.SendMessage("OnClick");
	}

	// The Loading scene holds a LoadingScene, which goes on to the next scene.
	static void Start()
	{
		Game.Start();
		Engine.LevelLoaded += level => { if (level == "Loading") new GameObject("Loading").AddComponent<LoadingScene>(); };
	}

	static void Press<TButton>(PopupType type) where TButton : Component
	{
		Manager.PopupManager.GetPopupByType(type).GetComponentInChildren<TButton>().SendMessage("OnClick");
		Engine.RunFor(1);
	}

	static TitleEventListener Title()
	{
		Start();
		Game.Load("Title", "MessagePopup", "BannerPopup");
		return Scene<TitleEventListener>("Title", "startBt", "optionBt", "moregameBt", "likeBt", "privacyBt", "advBt");
	}

	[Fact]
	public void TitleStartGoesToProfileThroughLoading()
	{
		Muneris.Cargo = null;
		TitleEventListener title = Title();
		Engine.Frame();
		Click(title, "startBt");
		Engine.RunFor(1);
		Assert.Equal("Loading", Application.loadedLevelName);
		Engine.RunFor(2);
		Assert.Equal("Profile", Application.loadedLevelName);
	}

	[Fact]
	public void TitleButtonsOpenOptionsAndTheLinksAndTheAdvertIsHiddenWithoutCargo()
	{
		Muneris.Cargo = null;
		TitleEventListener title = Title();
		Engine.Frame();
		Assert.False(title.transform.Find("advBt").gameObject.activeSelf);
		Click(title, "likeBt");
		Click(title, "privacyBt");
		Assert.Equal(2, Engine.Log.FindAll(l => l.StartsWith("Application.OpenURL http")).Count);
		Click(title, "optionBt");
		Engine.RunFor(3);
		Assert.Equal("Options", Application.loadedLevelName);
	}

	[Fact]
	public void TitleAdvertFromTheCargoOpensItsBannerAndConfirmOpensItsUrl()
	{
		Muneris.Cargo = "{\"advBanner\":{\"1\":{\"url\":\"http://ad.example/go\",\"imgUrl\":\"http://ad.example/img.png\"}}}";
		TitleEventListener title = Title();
		Muneris.Cargo = null;
		Engine.Frame();
		Click(title, "advBt");
		Engine.RunFor(1);
		Press<PopupConfirm>(PopupType.Banner);
		Assert.Contains("Application.OpenURL http://ad.example/go", Engine.Log);
		Assert.False(Manager.PopupManager.IsShowing);
	}

	[Fact]
	public void TitleEscapeAsksBeforeQuittingAndCancelKeepsTheGame()
	{
		Title();
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(1);
		Press<PopupCancel>(PopupType.Massage);
		Assert.False(Manager.PopupManager.IsShowing);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(1);
		Assert.DoesNotContain("Application.Quit", Engine.Log);
		Press<PopupConfirm>(PopupType.Massage);
		Assert.Contains("Application.Quit", Engine.Log);
	}

	static GameObject Opening(string level)
	{
		Start();
		Game.Load(level);
		GameObject opening = new GameObject("Opening");
		opening.AddComponent<Animation>();
		opening.AddComponent<OpeningEventListener>();
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
		return opening;
	}

	[Fact]
	public void OpeningEndStartsTheFirstBattleInPve()
	{
		GameObject opening = Opening("OP_garfield");
		opening.SendMessage("AnimationEnd");
		Engine.RunFor(3);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("WatchedOpening"));
		Assert.Equal(GamePlayMode.PVE, Manager.UserProfileManager.GetSelectedProfile().GameMode);
	}

	[Fact]
	public void OpeningSkipsOnEscapeOnlyOnceAllowedAndAfterTheTutorialEndsOnTheProfiles()
	{
		GameObject opening = Opening("OP_odie");
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(3);
		Assert.Equal("OP_odie", Application.loadedLevelName);
		opening.SendMessage("EnableSkip");
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(3);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("WatchedOpening"));

		opening = Opening("OP_nermal");
		Manager.UserProfileManager.isPassedTutorial = true;
		opening.SendMessage("AnimationEnd");
		Engine.RunFor(3);
		Assert.Equal("Profile", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("WatchedOpening"));
	}
}
