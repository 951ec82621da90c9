using UnityEngine;

/// <summary>
/// This scene's only work is to request the next scene once it starts.
/// </summary>
public class LoadingScene : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Manager.SceneManager.LoadNextScene();
	}
}
