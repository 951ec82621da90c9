// Stand-in for Amazon's GameCircle plug-in (GameCircle, GameCircleManager): no Amazon service here, so it is
// not ready and achievements are not recorded, unless a test's own call makes it ready (GameCircle.TestReady);
// then each achievement update is logged.
using System;
using UnityEngine;

public static class GameCircleManager {
	public static System.Action serviceReadyEvent;
	public static Action<string> serviceNotReadyEvent;
	public static System.Action updateAchievementSucceededEvent;
	public static Action<string> updateAchievementFailedEvent;
}

public static class GameCircle {
	public static bool TestReady;

	public static void init(params bool[] options) {
		if (TestReady) GameCircleManager.serviceReadyEvent?.Invoke();
		else GameCircleManager.serviceNotReadyEvent?.Invoke("CANNOT_BIND");
	}

	public static void showAchievementsOverlay() { }

	public static void updateAchievementProgress(string achievementId, float progress) {
		if (TestReady) {
			Debug.Log("GameCircle achievement " + achievementId + " " + progress);
			GameCircleManager.updateAchievementSucceededEvent?.Invoke();
		} else GameCircleManager.updateAchievementFailedEvent?.Invoke("service not ready");
	}
}
