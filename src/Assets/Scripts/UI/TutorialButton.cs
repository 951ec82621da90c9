/*
 * On click, shows a message popup offering to start the tutorial. Confirming loads the tutorial
 * scene behind a loading screen, while cancel and close do nothing.
 */
using UnityEngine;
using System.Collections;

public class TutorialButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	void TutorialResponse (PopupResponse response)
	{
		switch (response) 
		{	        
			case PopupResponse.Confirm :	
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Tutorial);
			break;
			
			case PopupResponse.Cancel :
			break;

			case PopupResponse.Close :
			break;
		}
	}
	
	void OnClick()
	{
		Hashtable evData = new Hashtable();
		
		evData.Add("Title"			," ");
		evData.Add("Message"		,Localization.instance.Get("txt_StartTutorial"));
		
		evData.Add("OKButtonLabel"	, " ");
		
		evData.Add("CloseButtonVisible"	,"False");
		
		evData.Add("CancelButtonVisible", "False");
		
		evData.Add("PopupIcon", "icon_caution");

		// The popup type is chosen by the integer value of PopupType.Massage, passed as a string
		// key. The hashtable supplies the popup's attributes, and it hides the close and cancel
		// buttons.
		string key = ((int)PopupType.Massage).ToString();
		Definition definition = new Definition(key);
		
		definition.AttributeMap = evData;

		
		Manager.PopupManager.ShowPopup(TutorialResponse, definition);
	}
}
