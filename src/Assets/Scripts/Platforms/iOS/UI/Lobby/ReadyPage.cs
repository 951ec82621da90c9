/*
 * Ready screen shown before a PVP match; Show toggles the background, the back button, the hero
 * sprites and both PVPInfo panels. When the enemy is known (FakePVP, host, or host in lobby), the
 * enemy's hero and panel are shown. Otherwise a black silhouette and a waiting message appear and
 * a 60-second iTween countdown runs. The countdown stops itself as soon as the enemy is known; if
 * it completes, the game falls back to FakePVP with a generated enemy. OnGUI2 draws both profiles
 * as debug text.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class ReadyPage : MonoBehaviour 
{
	/// <summary>
	/// Countdown length in seconds, also used as the tween's end value and its duration.
	/// </summary>
	private const float COUNT_DOWN_LIMIT = 60;
	/// <summary>
	/// Last value passed to Show. Comparing against it starts the countdown only when the page goes
	/// from hidden to shown.
	/// </summary>
	private bool visible = false;
	[SerializeField]
	private Lobby lobby;
	[SerializeField]
	private LobbyBackButton backButton;
	[SerializeField]
	private tk2dSprite readyBg;
	[SerializeField]
	private tk2dSprite[] playerCharList;
	[SerializeField]
	private tk2dSprite[] enemyCharList;
	[SerializeField]
	private PVPInfo playerInfo;
	public PVPInfo PlayerInfo{
		get{ return this.playerInfo;}
		set{ this.playerInfo = value; }
	}
	[SerializeField]
	private PVPInfo enemyInfo;
	public PVPInfo EnemyInfo{
		get{ return this.enemyInfo;}
		set{ this.enemyInfo = value; }
	}
	
	[SerializeField]
	private UISprite waitingBG;
	[SerializeField]
	private UILabel waitingText;
	[SerializeField]
	private UILabel countDownMessage;
	[SerializeField]
	private TweenAlpha waitingTextTweenAlpha;
	
	[SerializeField]
	private tk2dSprite[] readySprites;
	
	public void Show(bool isVisible)
	{
		if (readyBg != null)
		{
			readyBg.renderer.enabled = isVisible;
			readyBg.collider.enabled = isVisible;
		}
		backButton.Visible = isVisible;
		
		// Hides every hero sprite first so that one per side can be turned back on below.
		// enemyCharList must be at least as long as playerCharList.
		for(int i = 0; i < playerCharList.Length; i++)
		{
			playerCharList[i].gameObject.renderer.enabled = false;
			enemyCharList[i].gameObject.renderer.enabled = false;
		}
		
		for(int i = 0; i < readySprites.Length; i++)
		{
			readySprites[i].gameObject.renderer.enabled = isVisible;
		}
		
		playerInfo.gameObject.SetActiveRecursively(isVisible);
		enemyInfo.gameObject.SetActiveRecursively(isVisible);

		if(isVisible)
		{
			PVPProfile profile = Manager.UserProfileManager.PvpProfile;
			// Parses the hero key as PVPInfo does, minus one to get a 0-based index into the
			// character list.
			int heroNo = int.Parse(profile.HeroKey.Substring(4)) - 1;
			playerCharList[heroNo].gameObject.renderer.enabled = true;
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP ||
				Manager.PhotonNetworkManager.IsHost() || 
				Manager.NetworkEventManager.HostInLobby)
			{
				PVPProfile profile2 = Manager.UserProfileManager.EnemyProfile;
				int enemyHeroNo = int.Parse(profile2.HeroKey.Substring(4)) - 1;
				enemyCharList[enemyHeroNo].gameObject.renderer.enabled = true;
				enemyCharList[enemyHeroNo].color = Color.white;
				enemyInfo.gameObject.SetActiveRecursively(true);
				enemyInfo.RefreshInfo();
				
				this.waitingBG.enabled = false;
				this.waitingText.enabled = false;
				this.countDownMessage.enabled = false;
			}
			else
			{
				// With no known enemy, the player's own hero is shown on the enemy side, tinted
				// black.
				enemyCharList[heroNo].gameObject.renderer.enabled = true;
				enemyCharList[heroNo].color = Color.black;
				enemyInfo.gameObject.SetActiveRecursively(false);
				
				this.waitingBG.enabled = true;
				this.waitingText.enabled = true;
			}
			
			// Calling Show(true) again while already visible neither restarts the countdown nor
			// replays the sound.
			if(visible != isVisible)
			{
				Manager.Audio.SoundControl.PlaySFX(0);
				Debug.Log("start count Down");
				this.countDownMessage.enabled = true;
				this.countDownMessage.text = COUNT_DOWN_LIMIT.ToString("0.");
				// The tween runs linearly from 0 to 60 over 60 seconds, so its value equals the
				// elapsed seconds and the label shows the time remaining.
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", COUNT_DOWN_LIMIT, "time", COUNT_DOWN_LIMIT, "easetype", iTween.EaseType.linear,
					"onupdate", "UpdateCountDown", "oncomplete","CompleteCountDown"));
			}
		}
		else
		{
			this.waitingBG.enabled = false;
			this.waitingText.enabled = false;
			this.countDownMessage.enabled = false;
			this.countDownMessage.enabled = false;
		}
		visible = isVisible;
	}
	
	private void UpdateCountDown(float value)
	{
		// For example, at a value of 12.4 the label gets 60 - 12.4 = 47.6, which the "0." format
		// rounds to 48.
		this.countDownMessage.text = (COUNT_DOWN_LIMIT-value).ToString("0.");
		
		// Once the page is hidden or the enemy is known, the label is hidden and the iTween
		// component is destroyed. This stops the tween, so CompleteCountDown does not fire.
		if(!visible || Manager.PhotonNetworkManager.IsHost() || Manager.NetworkEventManager.HostInLobby
			|| Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
		{	
			this.countDownMessage.enabled = false;
			Component deleteThis = gameObject.GetComponent("iTween");
			Object.Destroy(deleteThis);
		}
	}
	
	/// <summary>
	/// Called by iTween when the countdown ends with no enemy. It switches to FakePVP with a
	/// generated enemy; Show(true) then takes the known-enemy branch without restarting the
	/// countdown, and the start button appears.
	/// </summary>
	public void CompleteCountDown()
	{
		Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
		Show(true);
		lobby.StartButton.Visible = true;
	}
	
	/// <summary>
	/// Debug display listing each profile's name, hero key, MpData, and every army and skill with
	/// its level. Its name is not a Unity callback, so it draws only when something calls it.
	/// </summary>
	public void OnGUI2()
	{
		if (visible) 
		{
			GUI.color = Color.red;
			Vector2 position = new Vector2( Screen.width/2, 100);
			float fy = position.y;
			PVPProfile profile = Manager.UserProfileManager.PvpProfile;
			GUI.Label(new Rect(position.x - 140, position.y - 40, 100, 50),  "PlayerName: " + profile.PlayerName);
			fy += 30;
			GUI.Label(new Rect(position.x - 140, fy - 40, 100, 50),  "HeroKey: " + profile.HeroKey);
			fy += 30;
			GUI.Label(new Rect(position.x - 140, fy - 40, 100, 50),  "Mpdata: " + profile.MpData);
			fy += 30;
			for(int i = 0; i < profile.SelectedSummonArmy.Count ; i ++)
			{
				GUI.Label(new Rect(position.x - 140, fy, 100, 30),  profile.SelectedSummonArmy[i]+ "(" + profile.SelectedSummonArmyLevel[profile.SelectedSummonArmy[i]].ToString() + ")");
				fy += 30;
			}
			for(int i = 0; i < profile.SelectedSP.Count ; i ++)
			{
				GUI.Label(new Rect(position.x - 140, fy, 100, 30),  profile.SelectedSP[i]+ "(" + profile.SelectedSPLevel[profile.SelectedSP[i]].ToString() + ")");
				fy += 30;
			}
			
			
			position = new Vector2( Screen.width/2 + 280, 100);
			fy = position.y;
			PVPProfile profile2 = Manager.UserProfileManager.EnemyProfile;
			GUI.Label(new Rect(position.x - 140, position.y - 40, 100, 50),  "PlayerName: " + profile2.PlayerName);
			fy += 30;
			GUI.Label(new Rect(position.x - 140, fy - 40, 100, 50),  "HeroKey: " + profile2.HeroKey);
			fy += 30;
			GUI.Label(new Rect(position.x - 140, fy - 40, 100, 50),  "Mpdata: " + profile2.MpData);
			fy += 30;
			for(int i = 0; i < profile2.SelectedSummonArmy.Count ; i ++)
			{
				GUI.Label(new Rect(position.x - 140, fy, 100, 30),  profile2.SelectedSummonArmy[i]+ "(" + profile2.SelectedSummonArmyLevel[profile2.SelectedSummonArmy[i]].ToString() + ")");
				fy += 30;
			}
			for(int i = 0; i < profile2.SelectedSP.Count ; i ++)
			{
				GUI.Label(new Rect(position.x - 140, fy, 100, 30),  profile2.SelectedSP[i]+ "(" + profile2.SelectedSPLevel[profile2.SelectedSP[i]].ToString() + ")");
				fy += 30;
			}
		}
	}
}
