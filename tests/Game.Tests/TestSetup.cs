using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What Unity does when the game starts: the loaded level is InitScene, whose Manager object is the Manager view.
static class Game
{
	public static void Start(bool restart = false)
	{
		// With restart the saved PlayerPrefs survive, as StartTests relies on.
		Engine.Reset(restart);
		LoadBalancingClient.ResetServer();
		Engine.StartScene("InitScene");
		// Manager wakes only once it is in the scene; the frame after lets it start and load
		// Title.
		Object.Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
		Engine.Frame();
	}

	// Loads a level as the game does (at the end of the frame); the scene holds a PopupRoot with these popup views.
	public static void Load(string level, params string[] popups)
	{
		// Subscribed before LoadLevel, because the level is loaded only at the end of the next
		// frame.
		Engine.LevelLoaded += Build;
		void Build(string loaded)
		{
			// The handler removes itself, so it builds only the first level loaded after this
			// call.
			Engine.LevelLoaded -= Build;
			PopupRoot root = new GameObject(PopupManager.POPUP_ROOT_NAME).AddComponent<PopupRoot>();
			root.preloadPopupList = System.Array.ConvertAll(popups, p => ((GameObject)Resources.Load(PopupManager.POPUP_RESOURCE_PATH + p, typeof(GameObject))).GetComponent<PopupController>());
		}
		Application.LoadLevel(level);
		Engine.Frame();
	}

	// Records the levels loaded from now on; the Loading scene holds its LoadingScene, which goes on to the next scene.
	public static List<string> Levels()
	{
		List<string> levels = new List<string>();
		// This handler stays subscribed, so every later load in the test is recorded.
		Engine.LevelLoaded += level =>
		{
			levels.Add(level);
			if (level == "Loading") new GameObject("LoadingScene").AddComponent<LoadingScene>();
		};
		return levels;
	}

	// Leaves no Facebook login, answer or handler, and Manager (which keeps one Photon client for the process) a fresh client.
	public static void FreshServices()
	{
		FacebookAndroid.logout();
		FacebookAndroid.TestAccessToken = null;
		FacebookAndroid.TestAnswers.Clear();
		FacebookManager.loginSucceededEvent = null;
		FacebookManager.loginFailedEvent = null;
		FacebookManager.customRequestReceivedEvent = null;
		FacebookManager.customRequestFailedEvent = null;
		// Clearing the private static field makes Manager create a new Photon client the next time
		// it needs one.
		typeof(Manager).GetField("photonNetworkManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}
}
