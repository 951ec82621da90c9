/*
 * Alert icon that pulses while a two-player Photon room is joined and otherwise stays dimmed or
 * hidden. Start and every network event (subscribed while enabled) check the client state again. A
 * full room starts an iTween ping-pong on the sprite's alpha through SetSpriteColor; any other
 * state stops it and dims the sprite. Clicks are ignored in PVP mode. On the map selection scene a
 * click checks connectivity and either loads the lobby or shows a warning. Elsewhere, with a full
 * room, it asks the player to accept the challenge.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class PVPAlert : MonoBehaviour 
{
	[SerializeField]
	private UISprite pvpAlertSprite;
	[SerializeField]
	private UISprite arrow;
	public bool showArrow = false;

	public void Start()
	{
		// Arrow visibility starts from the inspector flag; FlashSprite may later turn it on in
		// FakePVP mode.
		arrow.enabled = showArrow;
		if(Manager.PhotonNetworkManager.State == ClientState.Joined &&
		   Manager.PhotonNetworkManager.CurrentRoom != null &&
			Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
		{
			FlashSprite();
		}
		else
		{
			if(pvpAlertSprite != null && Manager.SceneManager.CurrentScene != Scene.MapSelection)
			{
				// An alpha of 0.3 matches the low end of the pulse, so an idle alert looks like
				// the dimmest flash frame. On the map selection scene the sprite keeps its colour.
				pvpAlertSprite.color = new Color(1, 1, 1, 0.3f);
			}
			arrow.enabled = showArrow;
		}
	}

	public void OnEnable()
	{
		Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
	}

	public void OnDisable()
	{
		Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
	}

	public void OnClick()
	{
		// Disable the pvp info page in PVP mode
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
		{
			return;
		}
		
		if(Manager.SceneManager.CurrentScene == Scene.MapSelection)
		{
			HandleLobbyButtonClick();
		}
		else if (Manager.PhotonNetworkManager.CurrentRoom != null && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
		{
			Localization textTable = Localization.instance;
			System.Collections.Hashtable attrTable = new System.Collections.Hashtable();
			attrTable.Add("Title", " ");
			attrTable.Add("Message", textTable.Get("txt_ReadyForChallenge"));
			attrTable.Add("OKButtonLabel", textTable.Get("txt_Yes"));
			attrTable.Add("CancelButtonLabel", textTable.Get("txt_No"));
			string cmlIndex = ((int)PopupType.Massage).ToString();
			Definition curPopupDef = new Definition(cmlIndex);
			curPopupDef.AttributeMap = attrTable;
			// The popup's response goes to the network event manager's handler, not to this class.
			Manager.PopupManager.ShowPopup(Manager.NetworkEventManager.PressPVPAlertPopup, curPopupDef);
		}
	}
	
	public void HandleNetworkEvent(PhotonNetworkEvent e, object data)
	{
		Debug.Log ("****** "+name+" : " + e + " "+ Manager.PhotonNetworkManager.State);
		arrow.enabled = showArrow;
		// Stops any running pulse first so that repeated Joined events do not stack several value
		// tweens on this object.
		iTween.Stop(gameObject, "value");
		switch ( Manager.PhotonNetworkManager.State )
		{
		case ClientState.Joined:
		{
			// A joined room with fewer than two players leaves the pulse stopped at whatever alpha
			// it last reached.
			if(Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
			{
				FlashSprite();
			}
			break;
		}
		default:
		{
			if(pvpAlertSprite != null && Manager.SceneManager.CurrentScene != Scene.MapSelection)
			{
				pvpAlertSprite.color = new Color(1, 1, 1, 0.3f);
				pvpAlertSprite.enabled = false;
			}
			
			break;
		}
		}
		
		switch ( e )
		{
			// Disconnect events hide the sprite even if the state switch above has just started a
			// pulse.
			case PhotonNetworkEvent.Disconnected:
			case PhotonNetworkEvent.PlayerDisconnected:
			{
				if(pvpAlertSprite != null && Manager.SceneManager.CurrentScene != Scene.MapSelection)
				{
						pvpAlertSprite.color = new Color(1, 1, 1, 0.3f);
						pvpAlertSprite.enabled = false;
				}
				break;
			}
		}
	}
	
	private void FlashSprite()
	{
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)    
			arrow.enabled = true;

		// Enables the collider so that the flashing alert can be clicked.
		gameObject.collider.enabled = true;
		if(pvpAlertSprite != null)
			pvpAlertSprite.enabled = true;
		// Tweens a value from 0.3 to 1 and back, taking one second each way and looping forever.
		// Each frame iTween calls SetSpriteColor by name with the current value, which becomes the
		// sprite's alpha.
		iTween.ValueTo(gameObject, iTween.Hash(	"from",	0.3, 
												"to", 	1,
												"time", 1.0f,
												"looptype",iTween.LoopType.pingPong,
												"easetype",iTween.EaseType.easeInOutQuint,
												"onupdate","SetSpriteColor"));
	}
	
	private void SetSpriteColor(float value)
	{	
		if(pvpAlertSprite != null)
			pvpAlertSprite.color = new Color(pvpAlertSprite.color.r, pvpAlertSprite.color.g, pvpAlertSprite.color.b, value);
	}
	
	private void HandleLobbyButtonClick()
	{
		bool connectedToInternet = Manager.NetworkEventManager.IsConnectedToInternet();
		bool passedNetworkQualityTest = Manager.NetworkEventManager.PassAcceptanceTest();
		// Any client state past Uninitialized counts as being connected to the game server.
		bool connectedToGameServer = (Manager.PhotonNetworkManager.State != ClientState.Uninitialized);
		// go to lobby and assign following messages
		if (connectedToInternet && passedNetworkQualityTest && connectedToGameServer)
		{
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		}
		else
		{
			Localization textTable = Localization.instance;
			System.Collections.Hashtable attrTable = new System.Collections.Hashtable();
			attrTable.Add("PopupIcon", "icon_caution");
			attrTable.Add("Title", textTable.Get("txt_Warning"));
			// The conditions are checked in this order, so only the first failure is reported. For
			// example, a device that is both offline and slow gets only the offline message.
			if(!connectedToInternet)
			{
				attrTable.Add("Message", textTable.Get("txt_JoinBattle"));
			}
			else if(!passedNetworkQualityTest)
			{
				attrTable.Add("Message", textTable.Get("txt_NetworkSlowMsg"));
			}
			else
			{
				attrTable.Add("Message", textTable.Get("txt_NetworkErrorMsg"));
			}

			attrTable.Add("OKButtonLabel", " ");
			attrTable.Add("CloseButtonVisible", "False");
			attrTable.Add("CancelButtonVisible", "False");
			string cmlIndex = ((int)PopupType.Massage).ToString();
			Definition curPopupDef = new Definition(cmlIndex);
			curPopupDef.AttributeMap = attrTable;
			Manager.PopupManager.ShowPopup(null, curPopupDef);
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);
		}
	}
}
