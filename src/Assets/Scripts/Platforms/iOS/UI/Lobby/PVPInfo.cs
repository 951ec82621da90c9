/*
 * Fills a PVP profile panel for either the local player or the enemy, depending on isPlayer.
 * RefreshInfo reads the matching profile and sets the hero icon, the name, the win and loss
 * counts, and the army, skill and item icons taken from their config definitions. It then starts a
 * coroutine that downloads the profile picture into a new material. Awake refreshes once and
 * deactivates enemy panels until they are shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPInfo  : MonoBehaviour 
{
	[SerializeField]
	private bool isPlayer = false;
	[SerializeField]
	private UILabel playerName;
	[SerializeField]
	private UITexture profilePicture;
	[SerializeField]
	private UILabel statusLabel;
	[SerializeField]
	private UILabel winRecord;
	[SerializeField]
	private UILabel winLabel;
	[SerializeField]
	private UILabel loseRecord;
	[SerializeField]
	private UILabel loseLabel;
	[SerializeField]
	private UISprite heroIcon;
	/// <summary>
	/// Indexed by hero number minus one, so hero numbers 1 to 3 map to these sprite names.
	/// </summary>
	private string[] KEY_IMAGE_HERO = { "icon_garfield", "icon_odie", "icon_nermal" };
	[SerializeField]
	private UISprite[] armyList;
	[SerializeField]
	private UISprite[] skillList;
	[SerializeField]
	private UISprite[] itemList;
	
	private Material mMat = null;
	private Texture2D mTex = null;
	
	public void Awake()
	{
		RefreshInfo();
		if(!isPlayer)
		{
			this.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void RefreshInfo()
	{
		PVPProfile profile = this.isPlayer ? Manager.UserProfileManager.PvpProfile : Manager.UserProfileManager.EnemyProfile;
		if(heroIcon != null)
		{
			// Parses the characters from index 4 onward as a 1-based hero number. For example, a
			// parsed 2 selects icon_odie.
			int heroNo = int.Parse(profile.HeroKey.Substring(4));
			heroIcon.spriteName = KEY_IMAGE_HERO[heroNo-1];
		}
		
		if(playerName != null)
		{
			playerName.text = profile.PlayerName;
		}

		Localization textTable = Localization.instance;
		if(winRecord != null)
		{
			// Both panels take their win and loss counts from the user profile manager, not from
			// the profile being shown.
			winRecord.text = Manager.UserProfileManager.PVPRecordWin.ToString();
			winLabel.text = textTable.Get("txt_Win");
			loseRecord.text = Manager.UserProfileManager.PVPRecordLose.ToString();
			loseLabel.text = textTable.Get("txt_Lose");
		}
		
		// Summon army
		for(int i = 2; i < profile.SelectedSummonArmy.Count; i++)
		{
			if(profile.SelectedSummonArmy[i] != "Lock")
			{
				Definition curArmy = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(profile.SelectedSummonArmy[i]);
				armyList[i-2].enabled = true;
				armyList[i-2].spriteName = (string)curArmy.AttributeMap["icon"];
			}
			else
			{
				armyList[i-2].enabled = false;
			}
		}
		
		// Sp skill
		for(int i = 0; i < 4; i++)
		{
			if(i < profile.SelectedSP.Count)
			{
				Definition curSPDef = Manager.SpConfig.GetDefinitionByInternalKey(profile.SelectedSP[i]);
				skillList[i].enabled = true;						
				skillList[i].spriteName = (string)curSPDef.AttributeMap["icon"];
			}
			else
			{
				skillList[i].enabled = false;
			}
		}
		
		// Item
		List<string> profileItems = profile.SelectedItem;
		for(int i = 0; i < 4; i++)
		{
			if(i < profileItems.Count)
			{
				Definition curItemDef = Manager.ItemConfig.GetDefinitionByInternalKey(profileItems[i]);
				itemList[i].enabled = true;						
				itemList[i].spriteName = (string)curItemDef.AttributeMap["icon"];
			}
			else
			{
				itemList[i].enabled = false;
			}
		}
		// Only an active object can run a coroutine, so the picture load is skipped while the
		// panel is inactive.
		if(gameObject.active && profilePicture != null && profile.PlayerPic != null && profile.PlayerPic != string.Empty)
		{
			Debug.Log("PVPinfo Load texture " + profile.PlayerPic);
			StartCoroutine(LoadTexture(profile.PlayerPic));
		}
	}
	
	IEnumerator LoadTexture(string playerPic)
	{
		WWW www = new WWW(playerPic);
		yield return www;
		mTex = www.texture;
		if(mTex != null && www.error == null)
		{
			// Each load builds a new material, copying the current one when there is one.
			// Afterwards it destroys the previous material and its texture, so repeated refreshes
			// do not pile them up.
			Material oldMat = mMat;
			if(profilePicture.material == null)
				mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			else
				mMat = new Material(profilePicture.material);
			
			profilePicture.material = mMat;
			mMat.mainTexture = mTex;
			profilePicture.MakePixelPerfect();
			if(oldMat != null)
			{
				Destroy(oldMat.mainTexture);
				Destroy(oldMat);
			}
		}
		www.Dispose();
	}
}
