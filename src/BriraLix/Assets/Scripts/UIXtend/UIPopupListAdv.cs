using UnityEngine;
using System.Collections.Generic;

// A list of items of which one is selected: a new selection is shown on the label and sent to functionName on eventReceiver
public class UIPopupListAdv : MonoBehaviour {

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	private string selectedItem;

	public string selection
	{
		get{return selectedItem;}
		set{
			if(selectedItem == value)
				return;
			selectedItem = value;
			if(textLabel != null)
				textLabel.text = value;
			if(eventReceiver != null)
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
