/*
 * Button that starts random PVP matchmaking. After the lobby's connection check and a PVP point
 * check, it shows a closeable waiting popup with a random countdown, listens to network events and
 * asks the lobby to join a random match. The popup closes when a two-player room is joined.
 * Closing it leaves the room. If its countdown runs out, the game falls back to a FakePVP match
 * against a generated enemy.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class RandomMatchButton : MonoBehaviour
{
	[SerializeField]
	private UISprite backgoundImage;
	[SerializeField]
	private UILabel labelText;

	private Lobby lobby;
	/// <summary>
	/// Ticket of the open waiting popup. A value of 0 means no popup is open, which also gates the
	/// Escape handling in LateUpdate.
	/// </summary>
	private int popupTicket = 0;
	
	private bool isVisible= true;
	public bool Visible
	{
		set 
		{ 
			if(gameObject != null)
			{
				gameObject.active = value;
			}
			this.backgoundImage.enabled = value;
			this.labelText.enabled = value;
			isVisible= value;
		}
		get { return isVisible; }
	}
	
	void LateUpdate()
	{
		if(popupTicket != 0 && Input.GetKeyUp(KeyCode.Escape))
		{
			Manager.PopupManager.HidePopup(popupTicket);
			// Escape behaves like pressing the popup's close button.
			PressMatchPopup(PopupResponse.Close);
		}
	}
	
	public void SetupButton(Lobby lobby)
	{
		this.lobby = lobby;
	}

	public void OnClick()
	{
		if(!lobby.CheckValidConnectionState())
		{
			return;
		}
		
		if(Manager.UserProfileManager.EnoughPvpPoint())
		{
			Localization textTable = Localization.instance;
			System.Collections.Hashtable attrTable = new System.Collections.Hashtable();
			attrTable.Add("Title", " ");
			attrTable.Add("PopupIcon", "icon_loading");
			attrTable.Add("Message", textTable.Get("txt_JoinGame"));
			attrTable.Add("OKButtonVisible", "False");
			attrTable.Add("CloseButtonVisible", "True");
			attrTable.Add("CancelButtonVisible", "False");
			// Random.Range with int arguments excludes the upper bound, so the countdown is 30 to
			// 58 seconds.
			attrTable.Add("CountDownSecond", Random.Range(30, 59).ToString(string.Empty));
			string cmlIndex = ((int)PopupType.Massage).ToString();
			Definition curPopupDef = new Definition(cmlIndex);
			curPopupDef.AttributeMap = attrTable;
			popupTicket = Manager.PopupManager.ShowPopup(PopupType.Lobby, PressMatchPopup, null, curPopupDef).showTicket;
			Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
			Debug.Log(popupTicket);

			lobby.PressRandomMatchButton();
		}
		else
		{
			lobby.ShowPvpPointNotEnoughErrorPoup();
		}
	}

	public void HandleNetworkEvent(PhotonNetworkEvent e, object data)
	{
		// Unsubscribes and clears the ticket only once the room holds two players; other events
		// leave the popup open.
		if(Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
		{
			Manager.PopupManager.HidePopup(popupTicket);
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
			popupTicket = 0;
		}
	}
	
	void PressMatchPopup(PopupResponse response)
	{
		switch (response)
		{
			case PopupResponse.Confirm:
			break;
			case PopupResponse.Cancel:
			break;
			case PopupResponse.Close:
				if(Manager.PhotonNetworkManager.CurrentRoom != null)
				{
					Manager.PhotonNetworkManager.LeaveRoom();
				}
				popupTicket = 0;
				Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
				lobby.JoinRandomMatch = false;
			break;
			case PopupResponse.Timesup:
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
			lobby.JoinRandomMatch = false;
			Manager.PopupManager.HidePopup(popupTicket);
			popupTicket = 0;
			// On timeout, builds a generated enemy profile and switches to FakePVP, then hides the
			// lobby and shows the start button.
			Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
			lobby.ShowLobby(false);
			lobby.StartButton.Visible = true;
			break;
		}
	}
}
