/*
 * Drives the lobby's challenge button, which starts matchmaking and shows a waiting popup until an
 * opponent arrives. OnClick opens the popup and subscribes HandleNetworkEvent to the Photon
 * manager's events. When the wait ends, that handler, the popup callback PressChallengePopup or
 * the Escape check in Update unsubscribes it. popupTicket holds the ticket of the open popup and
 * is zero when none is tracked. isWarning marks the open popup as a warning rather than the wait,
 * so Escape only cancels matchmaking for the wait.
 */
using System;
using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

public class ChallengeButton : MonoBehaviour {
		
	[SerializeField] private UISprite backgoundImage;
    [SerializeField] private UILabel labelText;
	
    private Lobby lobby;
    
    /// <summary>
    /// Ticket returned by PopupManager.ShowPopup for the popup this button opened; zero means there
    /// is nothing to close.
    /// </summary>
    private int popupTicket = 0;
    private bool isWarning = false;
    
    private bool isVisible = true;
    /// <summary>
    /// Setting this switches the GameObject as well as the sprite and label renderers; the backing
    /// flag is updated last.
    /// </summary>
    public bool Visible {
        get{return this.isVisible;}
        set{
            if (this.gameObject != null) {
                this.gameObject.active = value;
            }
            backgoundImage.enabled = value;
            labelText.enabled = value;
            this.isVisible = value;
        }
    }
    
    public void SetupButton (Lobby lobby) {        
        this.lobby = lobby;
    }
    
    void Update () {
		// Escape on the wait popup is handled like its Close button, so the room is left and the
		// pending-room flag is cleared; on a warning popup it only closes the popup.
		if (popupTicket != 0 && Input.GetKeyUp(KeyCode.Escape)) {
			Manager.PopupManager.HidePopup(popupTicket);
			popupTicket = 0;
			if (!isWarning) {
				PressChallengePopup(PopupResponse.Close);
			}
		}
	}
    
    public void OnClick () {
		if (!lobby.CheckValidConnectionState()) {
			return;
		}
		
		if (Manager.FacebookWrapper.IsSessionValid()) {
			if (Manager.UserProfileManager.EnoughPvpPoint()) {
				Localization localization = Localization.instance;
				
				System.Collections.Hashtable messageTable = new System.Collections.Hashtable();
				messageTable.Add("Title", " ");
				messageTable.Add("PopupIcon", "icon_loading");
				messageTable.Add("Message", localization.Get("txt_WaitOpponent"));
				messageTable.Add("OKButtonVisible", "False");
				messageTable.Add("CloseButtonVisible", "True");
				messageTable.Add("CancelButtonVisible", "False");
				// Random.Range with int arguments excludes the upper bound, so the countdown is 30
				// to 58 seconds.
				messageTable.Add("CountDownSecond", UnityEngine.Random.Range(30, 59).ToString(string.Empty));
				
		        string messageType = ((int)PopupType.Massage).ToString();
		        Definition definition = new Definition(messageType);
		        definition.AttributeMap = messageTable;
				popupTicket = Manager.PopupManager.ShowPopup(PopupType.Lobby,
															 PressChallengePopup,
															 null,
															 definition).showTicket;

				// Subscribing before lobby.PressChallengeButton means network events raised from
				// that call onward reach HandleNetworkEvent.
				Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
				
                isWarning = false;
				lobby.PressChallengeButton();
			}else{
				// popupTicket is not set in this branch, so the Escape check in Update does not
				// react to the not-enough-points popup.
				isWarning = true;
				lobby.ShowPvpPointNotEnoughErrorPoup();
			}
			
		}else{
			Localization localization = Localization.instance;
			System.Collections.Hashtable messageTable = new System.Collections.Hashtable();
			messageTable.Add("PopupIcon", "icon_caution");
			messageTable.Add("Title", " ");
        	messageTable.Add("Message", localization.Get("txt_RemindFBLogin"));
        	messageTable.Add("OKButtonLabel", localization.Get("txt_Back"));
			messageTable.Add("CloseButtonVisible", "false");

            string messageType = ((int)PopupType.Massage).ToString();
            Definition definition = new Definition(messageType);
            definition.AttributeMap = messageTable;
            isWarning = true;
			popupTicket = Manager.PopupManager.ShowPopup(PopupType.Lobby, null, null, definition).showTicket;
		}	
    }

    public void HandleNetworkEvent(PhotonNetworkEvent e, object data) {
		// The wait ends once the client has joined a room holding two players, or once the lobby
		// has been hidden; any other event leaves the popup up and the handler subscribed.
		if ((Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
			|| lobby.showLobby == false) {
			Manager.PopupManager.HidePopup(popupTicket);
			popupTicket = 0;
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
		}
    }
    
    /// <summary>
    /// Confirm and Cancel do nothing because the wait popup hides its OK and Cancel buttons. Close
    /// abandons matchmaking. Timesup instead sets a new PVPProfile(true, true) as the enemy,
    /// switches the selected profile to FakePVP, hides the lobby and shows the start button.
    /// </summary>
    private void PressChallengePopup(PopupResponse response) {
		switch(response)
		{
			case PopupResponse.Confirm:
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
				// LeaveRoom is called only when a room exists, because Close can arrive before any
				// room was joined.
				if (Manager.PhotonNetworkManager.CurrentRoom != null) {
					Manager.PhotonNetworkManager.LeaveRoom();
				}
                lobby.PendingCreateRoom = false;
				popupTicket = 0;
				break;
			case PopupResponse.Timesup:
				Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
                lobby.PendingCreateRoom = false;
				Manager.PopupManager.HidePopup(popupTicket);
				popupTicket = 0;
				Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
				Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
				lobby.ShowLobby(false);
				lobby.StartButton.Visible = true;
				break;
		}
	}
}
