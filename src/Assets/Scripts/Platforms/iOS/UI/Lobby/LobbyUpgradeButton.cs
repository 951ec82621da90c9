/*
 * Lobby button that, when clicked, plays a button sound, loads the upgrade menu behind a loading
 * screen and detaches the lobby's network handlers. Its Visible property switches the whole
 * GameObject, the sprite and the label on or off together.
 */
using UnityEngine;

public class LobbyUpgradeButton : MonoBehaviour 
{
	[SerializeField]
	private Lobby lobby;
	[SerializeField]
	private UISprite backgoundImage;
	[SerializeField]
	private UILabel labelText;

	private bool isVisible = true;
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

	public void OnClick()
	{
		Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
		// Removes all five lobby handlers so the Photon manager stops calling into the lobby once
		// the scene change has begun.
		Manager.PhotonNetworkManager.EventHandler -= lobby.HandleNetworkEvent;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleRequestPVPProfile;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleResponsePVPProfile;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleRequestStartGame;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleResponseStartGame;
	}
}
