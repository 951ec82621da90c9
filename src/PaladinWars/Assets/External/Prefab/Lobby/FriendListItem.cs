/*
 * Fills one friend row with the name, a join button set from the room's state, and a profile
 * picture. The picture is downloaded from a URL into a material that the row owns.
 */
using UnityEngine;

using ExitGames.Client.Photon.LoadBalancing;

using System.Collections;

public class FriendListItem : MonoBehaviour {
	
	[SerializeField] private UILabel playerName;
	[SerializeField] private UITexture profilePicture;
	
	[SerializeField] private JoinButton button;
	
	private Lobby lobby;
	
	/// <summary>
	/// Material this row created for its picture; a later download that replaces it destroys it
	/// together with its texture.
	/// </summary>
	private Material mMat;
	private Texture2D mTex;
	
	public void SetupItem(Lobby lobby, Room room, string playerName, string picURL)
	{
		this.lobby = lobby;
		this.playerName.text = playerName;
		bool allowJoin = false;
		if (room.CustomProperties["AllowJoin"] != null) {
			allowJoin = (bool)room.CustomProperties["AllowJoin"];
		}
		// The button takes the disabled playing state when the room is full or when AllowJoin is
		// absent or false.
		if (room.PlayerCount == room.MaxPlayers||!allowJoin) {
			button.SetupButton(lobby, null);
		}else{
			button.SetupButton(lobby, room.Name);
		}

		if (picURL != null && picURL != string.Empty) {
			StartCoroutine(LoadTexture(picURL));
		}else{
			profilePicture.enabled = false;
		}
	}

	private IEnumerator LoadTexture(string playerPic)
	{
		WWW www = new WWW(playerPic);
		yield return www;
		mTex = www.texture;
		if (mTex != null && www.error == null)
		{
			Material oldMat = mMat;
			if (profilePicture.material == null)
			{
				mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			} else {
				mMat = new Material(profilePicture.material);
			}
			profilePicture.material = mMat;
			mMat.mainTexture = mTex;
			profilePicture.MakePixelPerfect();
			// On the first load oldMat is null, so the widget's original material is only copied
			// and never destroyed.
			if (oldMat != null) {
				Destroy(oldMat.mainTexture);
				Destroy(oldMat);
			}
		}
		www.Dispose();
	}
}
