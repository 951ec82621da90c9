/*
 * Runs the lobby's Facebook invite button. If the session is valid at Start, the label shows the
 * invite text and clicks post an app request; otherwise the object is deactivated. A click without
 * a session opens a popup whose OK button starts a Facebook login. The login events, handled only
 * while the component is enabled, either switch the label or hide the button.
 */
using UnityEngine;

using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

using System.Collections;


public class InviteFriendButton : MonoBehaviour {

	[SerializeField] private Lobby lobby;
	[SerializeField] private UILabel labelText;
	
	private enum ButtonType {
		Login,
		Invite
	}
	
	private bool isLoginedFacebook;
	private bool isVisible;
	public bool Visible {
		get{return this.isVisible;}
		set{
			// Unity's overloaded equality makes this false once the component is destroyed;
			// changing enabled also runs OnEnable or OnDisable, which subscribes or unsubscribes
			// the login events.
			if (this != null) {
				this.enabled = value;
			}
			this.isVisible = value;
		}
	}
	
	// Use this for initialization
	public void Start () {
		if (Manager.FacebookWrapper.IsSessionValid()) {
			isLoginedFacebook = true;
			SwitchButton(ButtonType.Invite);
		}else{
			this.gameObject.SetActiveRecursively(false);
		}
		
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static login events from reaching
	/// a disabled button.
	/// </summary>
	public void OnEnable ()
	{
		FacebookManager.loginSucceededEvent += FacebookLoginSuccess;
		FacebookManager.loginFailedEvent += FacebookLoginFailed;
	}
	
	public void OnDisable ()
	{
		FacebookManager.loginSucceededEvent -= FacebookLoginSuccess;
		FacebookManager.loginFailedEvent -= FacebookLoginFailed;
	}
	
	private void FacebookLogin ()
	{
        string[] permissions = new string[] {"publish_actions", "user_games_activity"};
        Manager.FacebookWrapper.LoginWithRequestedPermissions(permissions);
    }
	
	private void SwitchButton (ButtonType toButtonType)
	{
		Localization localization = Localization.instance;
		switch (toButtonType)
		{
			case ButtonType.Login:
				isLoginedFacebook = false;
				labelText.text = localization.Get("txt_LoginFacebook");
				break;
			
			case ButtonType.Invite:
				isLoginedFacebook = true;
				labelText.text = localization.Get("txt_InviteFriend");
				break;
		}
	}
	
	public void OnClick ()
    {
        Debug.Log(this.name + " clicked");
		Localization localization = Localization.instance;
		// Clicks are ignored while the lobby is hidden.
		if (!lobby.showLobby) {
			return;
		}

		if (Manager.FacebookWrapper.IsSessionValid())
		{
			Manager.FacebookWrapper.PostAppRequest();
		}
		else
		{
			System.Collections.Hashtable popupMessageTable = new System.Collections.Hashtable();
			popupMessageTable.Add("Title", localization.Get("txt_Facebook"));
			popupMessageTable.Add("Message", localization.Get("txt_FBConnectFail"));
			popupMessageTable.Add("OKButtonLabel", localization.Get("txt_Login"));
			popupMessageTable.Add("PopupIcon", "icon_caution");

            string messageType = ((int)PopupType.Massage).ToString();
            Definition definition = new Definition(messageType);
            definition.AttributeMap = popupMessageTable;
			Manager.PopupManager.ShowPopup(PressFacebookLoginPopup, definition);
		}
    }
	
	private void PressFacebookLoginPopup(PopupResponse response)
	{
		switch(response)
		{
			case PopupResponse.Confirm:
				FacebookLogin();
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				break;
		}
	}
	
	private void FacebookLoginSuccess ()
	{
		Debug.Log(this.name + " Successfully logged in to Facebook");
		SwitchButton(ButtonType.Invite);
	}
	
	private void FacebookLoginFailed (string error)
	{
		Debug.Log(this.name + " Facebook login failed: " + error);
		// Deactivating the object also runs OnDisable, which detaches both login handlers.
		this.gameObject.SetActiveRecursively(false);
	}
}
