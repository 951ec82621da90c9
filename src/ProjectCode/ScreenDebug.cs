using UnityEngine;
using System.Collections.Generic;

public class ScreenDebug : MonoBehaviour {

	//debug text by its writer's key
	public static Dictionary<string, string> screenMessage = new Dictionary<string, string>();
}
