/*
 * Checks that GameCircleController survives only on the Amazon store with GameCircle ready, and
 * that PvE wins record each reached map achievement once. Dispose resets the ready flag, both
 * service events and the store to Others, and the constructor calls it so each test starts clean.
 */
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
		// Two frames let the controller destroy its own object; Unity's overloaded == then reads a
		// destroyed object as null.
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

	[Fact]
	public void EachReachedMapAchievementIsReportedOnceOnAmazon()
	{
		UserProfile profile = InGame.Play(1, 20, "ResultPopup");
		InGame.Win();
		// Off Amazon, a win stores no achievement.
		Assert.False(PlayerPrefs.HasKey("AchList00"));

		Manager.CurrentStore = Manager.Store.Amazon.ToString();
		GameCircle.TestReady = true;
		InGame.Load("ResultPopup");
		InGame.Win();
		Assert.Equal("ach_dungeon1", PlayerPrefs.GetString("AchList00"));
		Assert.False(PlayerPrefs.HasKey("AchList01"));
		profile.CurrentStage = 20;
		InGame.Load("ResultPopup");
		InGame.Win();
		Assert.Equal("ach_dungeon2", PlayerPrefs.GetString("AchList01"));
		// Each achievement is logged exactly once, at 100.
		Assert.Equal(new[] { "GameCircle achievement ach_dungeon1 100", "GameCircle achievement ach_dungeon2 100" }, Engine.Log.FindAll(l => l.StartsWith("GameCircle achievement")));
	}
}
