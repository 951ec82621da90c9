/*
 * A component with public string methods that parse a callback payload and pass the result to
 * static handlers. A purchase response is a comma-separated list of numbers, turned into a List of
 * float. A service status response is text converted to a bool. If no handler is assigned, the
 * payload is only logged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AmazonShoppingManager : MonoBehaviour {
	#region InformationalVariables
	public static Action<List<float>> PurchaseResponseHandler;
	public static Action<bool> ServiceStatusResponseHandler;
	#endregion InformationalVariables
	
	#region CallbackFunctions
	// Callbacks
	public void OnPurchaseResponse(string value) {
		Debug.Log ("OnPurchaseResponse: " + value);
		// Parsing is skipped entirely when no handler is registered.
		if (PurchaseResponseHandler != null) {
			string[] items = value.Split (new char[] { ',' });
			List<float> returnItems = new List<float> ();
			foreach (string item in items) {
				// float.Parse uses the current culture. An empty payload or a non-numeric item
				// throws before the handler runs, so "1.5,2" yields [1.5, 2] but "1.5," throws.
				returnItems.Add (float.Parse (item));
			}
			PurchaseResponseHandler (returnItems);
		}
	}

	public void OnServiceStatusResponse(string value) {
		Debug.Log ("OnServiceStatusResponse: " + value);
		if (ServiceStatusResponseHandler != null) {
			// Convert.ToBoolean accepts "true" or "false" in any letter case. Other text throws a
			// FormatException.
			ServiceStatusResponseHandler (Convert.ToBoolean (value));
		}
	}
	#endregion CallbackFunctions
}
