/*
 * Survives scene loads and handles a pause message whose string parses as a boolean, pausing and
 * muting audio while it is true.
 */
using UnityEngine;

public class AndroidMessage : MonoBehaviour
{
	#region MonoBehaviour callback

	private void Awake ()
	{
		DontDestroyOnLoad(this.gameObject); 
	}

	private void OnPause (string pause)
	{
		bool isPaused = System.Convert.ToBoolean(pause); 
		Debug.Log("OnPause");
		AudioListener.pause = isPaused;
		AudioListener.volume = isPaused ? 0 : 1;
	}	
	#endregion
}
