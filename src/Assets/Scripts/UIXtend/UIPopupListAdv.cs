using UnityEngine;
using System.Collections.Generic;

// A list of items of which one is selected: a new selection is sent to functionName on eventReceiver
public class UIPopupListAdv : MonoBehaviour {

	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName;

	private string selectedItem;

	public string selection
	{
		get{return selectedItem;}
		set{
			// Setting the current value again sends nothing, so the receiver only hears of
			// changes.
			if(selectedItem == value)
				return;
			selectedItem = value;
			// With DontRequireReceiver, a missing functionName method raises no error.
			if(eventReceiver != null)
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
