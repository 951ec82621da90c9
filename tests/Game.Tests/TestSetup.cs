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
		Engine.Reset(restart);
		LoadBalancingClient.ResetServer();
		Engine.StartScene("InitScene");
		Object.Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
		Engine.Frame();
	}
}
