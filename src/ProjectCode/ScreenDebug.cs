using UnityEngine;
using System.Collections.Generic;

public class ScreenDebug : MonoBehaviour {

	//debug text by its writer's key, shown on the screen
	public static Dictionary<string, string> screenMessage = new Dictionary<string, string>();

	public void OnGUI () {
		int line = 0;
		foreach (KeyValuePair<string, string> message in screenMessage) {
			GUI.Label(new Rect(10, 10 + line * 60, Screen.width - 20, 60), message.Value);
			line++;
		}
	}
}
