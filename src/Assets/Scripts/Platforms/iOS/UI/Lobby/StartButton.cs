/*
 * Lobby start button whose label depends on the network event manager's start state. When pressed,
 * it asks the lobby to start the game in FakePVP mode, or in PVP mode when the connection is
 * valid.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class StartButton : MonoBehaviour
{
	[SerializeField]
	private UISprite backgoundImage;
	[SerializeField]
	private UILabel labelText;

	private Lobby lobby;
	
	private bool isVisible= false;
	public bool Visible
	{
		set 
		{ 
			this.enabled = value;
			this.backgoundImage.enabled = value;
			this.labelText.enabled = value;
			this.collider.enabled = value;
			isVisible= value;
		}
		get { return isVisible; }
	}
	
	public void SetupButton(Lobby lobby)
	{
		this.lobby = lobby;
		Debug.Log("setup start button " + Manager.NetworkEventManager.StartGameState + " " + Manager.NetworkEventManager.ClientStartState);
		// WaitingSetup shows OK, a client waiting to start shows Start, and any other state hides
		// the button.
		if(Manager.NetworkEventManager.StartGameState == StartGameState.WaitingSetup)
		{
			labelText.text = Localization.instance.Get("txt_OK");
		}
		else if(Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
		{
			labelText.text = Localization.instance.Get("txt_Start");
		}
		else
		{
			this.Visible = false;
		}
	}

	public virtual void OnPress(bool isPressed)
	{
		// Acts only on press-down; the release call returns here.
		if(!isPressed)
		{
			return;
		}
			
		if((Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP &&
			lobby.CheckValidConnectionState()) || 
			Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP )
		{			
			lobby.PressStartButton();
		}
	}
}
