/*
 * Back control for the lobby scene, also fired by the Android back key when no popup is open.
 * Inside a joined room or in FakePVP it leaves the room and returns to the lobby view. Otherwise
 * it exits to map selection, first creating a room or disconnecting depending on the PVP
 * auto-login setting.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;




/// <summary>
/// Back button in lobby.
/// </summary>
public class LobbyBackButton : MonoBehaviour {
	[SerializeField]
	private Lobby lobby = null;

    private bool isVisible = false;
    public bool Visible
    {
        get
        {
			return isVisible;
        }
        set
        {
			// Unity's overloaded comparison makes this != null false for a destroyed object, so
			// the GameObject is only touched while it still exists; the flag is stored regardless.
			if (this != null) gameObject.SetActiveRecursively(value);
            isVisible = value;
        }
    }

	
	#region UI
    void Update() {
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp (KeyCode.Escape) && Manager.PopupManager.NumOfPopupOnTop () == 0) {
			OnClick ();
		}
    }
	
    public void SetupButton(bool isReady)
    {
		
    }
	#endregion
	
	#region Button handlers
	public void OnClick()
	{
		if (Manager.SceneManager.CurrentScene == Scene.Lobby)
		{
			if (Manager.PhotonNetworkManager.State == ClientState.Joined
                || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			{
                Manager.PhotonNetworkManager.LeaveRoom();

                lobby.PressLeaveRoomButton();
			}
			else
			{
                Debug.Log(Manager.PhotonNetworkManager.State);
                if (!Manager.UserProfileManager.PVPAutoLogin)
                {
                    Manager.NetworkEventManager.CreateRoom();
                }
                else
                {
                    Manager.PhotonNetworkManager.Disconnect();
                }
				lobby.ExitLobby();
			}
		}
	}
	#endregion
}
