/*
 * Each test starts the game, loads a scene, takes the Game.Levels list, triggers a move (a tapped
 * button or a SceneManager call) and then runs two seconds. That time covers the fade, the Loading
 * scene and the target's load, so afterwards the list holds the route taken, Loading first.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Moving between screens: a fade, the Loading scene (whose LoadingScene starts the next load), then the target.
public class NavigationTests
{
	[Fact]
	public void ContinueOnTheMapFadesThroughLoadingToUpgrade()
	{
		Game.Start();
		Game.Load("Map");
		// The list is taken before the tap, so it records only the loads that the tap causes; it
		// keeps filling as later levels load.
		List<string> levels = Game.Levels();
		Engine.Tap(new GameObject("ContinueButton", typeof(BoxCollider)).AddComponent<ContinueButton>().gameObject);
		Engine.Frame();
		// One frame after the tap the fade plane is up while Map is still the loaded level, so the
		// scene change comes after the fade starts.
		Assert.True(Manager.PanelManager.ScreenPlaneClone.activeSelf);
		Assert.Equal("Map", Application.loadedLevelName);
		Engine.RunFor(2);
		// When the fade plane is gone again, the profile's mode is PVE, set by Continue on the
		// map.
		Assert.Equal(new[] { "Loading", "Upgrade" }, levels);
		Assert.False(Manager.PanelManager.ScreenPlaneClone.activeSelf);
		Assert.Equal(GamePlayMode.PVE, Manager.UserProfileManager.GetSelectedProfile().GameMode);
	}

	[Fact]
	public void BackButtonOnTheMapGoesToProfile()
	{
		Game.Start();
		Game.Load("Map");
		List<string> levels = Game.Levels();
		Engine.Tap(new GameObject("BackButton", typeof(BoxCollider)).AddComponent<BackButton>().gameObject);
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "Profile" }, levels);
	}

	[Theory]
	[InlineData("Profile", true, true, "Map")]
	[InlineData("Profile", false, false, "Title")]
	public void TheTargetDependsOnTheSceneAndTheTutorial(string scene, bool passedTutorial, bool forward, string target)
	{
		Game.Start();
		Game.Load(scene);
		Manager.UserProfileManager.isPassedTutorial = passedTutorial;
		List<string> levels = Game.Levels();
		// forward picks OnClickContinue and back picks OnClickBack. For example, the second row
		// goes back from Profile with the tutorial not passed and expects Title.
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
		List<string> levels = Game.Levels();
		Engine.Tap(new GameObject("ContinueButton", typeof(BoxCollider)).AddComponent<ContinueButton>().gameObject);
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "OP_odie" }, levels);
	}
}
