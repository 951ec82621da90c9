using System;
using UnityEngine;
using Xunit;

// GameCircle: the controller on Amazon only, and the map achievements reported after PvE wins. The
// stand-in is not ready but for a test's own call.
public class GameCircleTests : IDisposable
{
	public GameCircleTests() { Dispose(); }

	public void Dispose()
	{
		GameCircle.TestReady = false;
		GameCircleManager.serviceReadyEvent = null;
		GameCircleManager.serviceNotReadyEvent = null;
		Manager.CurrentStore = Manager.Store.Others.ToString();
	}

	static GameObject Controller()
	{
		GameObject go = new GameObject("GameCircle");
		go.AddComponent<GameCircleController>();
		Engine.Frames(2);
		return go;
	}

	[Fact]
	public void TheControllerStaysOnlyOnAmazonWithTheServiceReady()
	{
		Game.Start();
		Assert.True(Controller() == null);
		Manager.CurrentStore = Manager.Store.Amazon.ToString();
		Assert.True(Controller() == null);
		GameCircle.TestReady = true;
		Assert.True(Controller() != null);
	}

	// Each PvE win advances the profile and then processes the map achievements, as EndGameResult does.
	static void WinStages(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Manager.UserProfileManager.GetSelectedProfile().Advance();
			Manager.AchManager.ProcessMapAchievemnt();
		}
	}

	[Fact]
	public void EachReachedMapAchievementIsReportedOnceOnAmazon()
	{
		Game.Start();
		WinStages(3);
		Assert.False(PlayerPrefs.HasKey("AchList00"));

		Manager.CurrentStore = Manager.Store.Amazon.ToString();
		GameCircle.TestReady = true;
		WinStages(1);
		Assert.Equal("ach_dungeon1", PlayerPrefs.GetString("AchList00"));
		WinStages(1);
		Assert.False(PlayerPrefs.HasKey("AchList01"));
		WinStages(2);
		Assert.Equal("ach_dungeon2", PlayerPrefs.GetString("AchList01"));
		Assert.Equal(new[] { "GameCircle achievement ach_dungeon1 100", "GameCircle achievement ach_dungeon2 100" }, Engine.Log.FindAll(l => l.StartsWith("GameCircle achievement")));
	}
}
