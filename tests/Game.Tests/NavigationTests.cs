using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Moving between screens: a fade, the Loading scene (whose LoadingScene starts the next load), then the target.
public class NavigationTests
{
	// Records the levels loaded from now on; the Loading scene holds its LoadingScene object.
	public static List<string> Levels()
	{
		List<string> levels = new List<string>();
		Engine.LevelLoaded += level =>
		{
			levels.Add(level);
			if (level == "Loading") new GameObject("LoadingScene").AddComponent<LoadingScene>();
		};
		return levels;
	}

	[Fact]
	public void ContinueOnTheMapFadesThroughLoadingToUpgrade()
	{
		Game.Start();
		Game.Load("Map");
		List<string> levels = Levels();
		new GameObject("ContinueButton").AddComponent<ContinueButton>().SendMessage("OnClick");
		Engine.Frame();
		Assert.True(Manager.PanelManager.ScreenPlaneClone.activeSelf);
		Assert.Equal("Map", Application.loadedLevelName);
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "Upgrade" }, levels);
		Assert.False(Manager.PanelManager.ScreenPlaneClone.activeSelf);
		Assert.Equal(GamePlayMode.PVE, Manager.UserProfileManager.GetSelectedProfile().GameMode);
	}

	[Fact]
	public void BackButtonOnTheMapGoesToProfile()
	{
		Game.Start();
		Game.Load("Map");
		List<string> levels = Levels();
		new GameObject("BackButton").AddComponent<BackButton>().SendMessage("OnClick");
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "Profile" }, levels);
	}

	[Theory]
	[InlineData("Map", 1, false, true, "Upgrade")]
	[InlineData("Map", -10, false, true, "SelectMenu")]
	[InlineData("Profile", 1, false, true, "InGame")]
	[InlineData("Profile", 1, true, true, "Map")]
	[InlineData("Upgrade", 1, false, true, "SelectMenu")]
	[InlineData("SelectMenu", 1, false, true, "InGame")]
	[InlineData("Profile", 1, false, false, "Title")]
	[InlineData("SelectMenu", 1, false, false, "Upgrade")]
	[InlineData("SelectMenu", -10, false, false, "Map")]
	[InlineData("Options", 1, false, false, "Title")]
	public void TheTargetDependsOnTheSceneTheStageAndTheTutorial(string scene, int dungeon, bool passedTutorial, bool forward, string target)
	{
		Game.Start();
		Game.Load(scene);
		Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon = dungeon;
		Manager.UserProfileManager.isPassedTutorial = passedTutorial;
		List<string> levels = Levels();
		if (forward) Manager.SceneManager.OnClickContinue(); else Manager.SceneManager.OnClickBack();
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", target }, levels);
	}

	[Fact]
	public void ContinueOnTheProfileBeforeTheTutorialPlaysTheHerosOpening()
	{
		Game.Start();
		Game.Load("Profile");
		Manager.UserProfileManager.SetSelectedHero("Hero2");
		List<string> levels = Levels();
		new GameObject("ContinueButton").AddComponent<ContinueButton>().SendMessage("OnClick");
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "OP_odie" }, levels);
	}
}
