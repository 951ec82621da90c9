/*
 * Drives the join button on a friend row. SetupButton puts it in one of two states: joinable for a
 * given room name, or disabled as playing when no name is given. A click in the joinable state
 * joins that room, shows a waiting popup and subscribes HandleNetworkEvent. That handler closes
 * the popup once the room has two players or the join fails. Closing the popup by hand leaves the
 * room instead.
 */
using UnityEngine;

using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

using System.Collections;

public class JoinButton : MonoBehaviour {
	
	[SerializeField] private UISprite backgoundImage;
    [SerializeField] private UILabel labelText;
	[SerializeField] private UIButton button;
	
    /// <summary>
    /// True while the button shows the playing state; OnClick then returns at once, before lobby is
    /// read.
    /// </summary>
    private bool disable = false;
    private Lobby lobby;
    private string roomName;
    
    private int popupTicket;
	
	private bool isVisible = false;
	public bool Visible {
		get {return isVisible;}
		set {
            this.gameObject.active = value;
			backgoundImage.enabled = value;
			labelText.enabled = value;
			isVisible = value;
		}
	}
	
    public void SetupButton (Lobby lobby, string roomName) {
        if (roomName != null) {
            // lobby is stored only for a joinable room, which is the only state in which OnClick
            // reads it.
            this.lobby = lobby;
            disable = false;
            labelText.text = Localization.instance.Get("txt_Join");
            this.roomName = roomName;
            // The button's tween target sprite is tinted, and the scale and offset effects are
            // turned on so it reacts like a live button.
            button.tweenTarget.GetComponent<UISprite>().color = new Color(0.133333334f, 0.752941191f, 0.258823544f);
            EnableButtonEffect(true);
			Visible = true;
		} else {
            disable = true;
            labelText.text = Localization.instance.Get("txt_Playing");
            button.tweenTarget.GetComponent<UISprite>().color = new Color(1f, 0.2f, 0.2f);
            // The effects are turned off so the playing state gives no feedback when pressed.
            EnableButtonEffect(false);
			Visible = true;
		}
    }
    
    private void EnableButtonEffect (bool enable) {
        // Either effect component may be missing, so each one is checked before it is switched.
        UIButtonScale buttonScale = this.GetComponent<UIButtonScale>();
        if (buttonScale != null) {
            buttonScale.enabled = enable;
        }
        UIButtonOffset buttonOffset = this.GetComponent<UIButtonOffset>();
        if (buttonOffset != null) {
            buttonOffset.enabled = enable;
        }
    }
	
    public void OnClick () {
        if (disable) return;
        
		if (!lobby.CheckValidConnectionState()) {
			return;
		}
		
		if (Manager.UserProfileManager.EnoughPvpPoint()) {
			Localization localization = Localization.instance;
			
			System.Collections.Hashtable messageTable = new System.Collections.Hashtable();
			messageTable.Add("Title", " ");
			messageTable.Add("Message", localization.Get("txt_JoinFriendsGame"));
			messageTable.Add("OKButtonVisible", "False");
			messageTable.Add("CloseButtonVisible", "True");
			messageTable.Add("CancelButtonVisible", "False");
			
	        string messageType = ((int)PopupType.Lobby).ToString();
	        Definition definition = new Definition(messageType);
	        definition.AttributeMap = messageTable;
			popupTicket = Manager.PopupManager.ShowPopup(PopupType.Lobby,
														 PressJoiningPopup,
														 null,
														 definition).showTicket;
			
			// The handler is attached before JoinRoom so events raised by the join reach it.
			Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
            Manager.PhotonNetworkManager.JoinRoom(roomName);
			// Friend rows are hidden while joining; the next UpdateRoomList scan makes reused rows
			// visible again.
			lobby.FriendList.HideFriendList();
			
			lobby.JoiningRoomName = roomName;
			lobby.PressJoinButton();
		}else{
			lobby.ShowPvpPointNotEnoughErrorPoup();
		}
	}
    
    public void HandleNetworkEvent(PhotonNetworkEvent e, object data) {
		Debug.Log("****** " + e + " " + Manager.PhotonNetworkManager.State);
		// Success is judged from the client state and a room holding two players, not from the
		// event type; any other event except JoinRoomFailed is ignored and the handler stays
		// subscribed.
		if (Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2) {
			Manager.PopupManager.HidePopup(popupTicket);
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
		}else if(e == PhotonNetworkEvent.JoinRoomFailed){
			Manager.PopupManager.HidePopup(popupTicket);
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
			lobby.ShowJoinRoomErrorPoup();
		}
    }
    
    private void PressJoiningPopup (PopupResponse response) {
		switch(response)
		{
			case PopupResponse.Confirm:
				break;
			case PopupResponse.Cancel:
				break;
			// Closing the popup abandons the join: the handler is detached, the room is left and
			// the friend rows are hidden.
			case PopupResponse.Close:
        		Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
				Manager.PhotonNetworkManager.LeaveRoom();
				lobby.FriendList.HideFriendList();
				break;
		}
	}
}
