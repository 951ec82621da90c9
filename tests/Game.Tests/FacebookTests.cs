/*
 * Drives FacebookWrapper through the Lobby prefab and through Game.Start, with FacebookAndroid's
 * test hooks supplying the token and the answers to "me" and "fql.query". Until LogInAs runs, a
 * login tap logs nobody in, and the first test checks that before logging in. Each test resets the
 * services before and after, so no session or answers carry over. Results are read from
 * PlayerPrefs flags and from the lines written to Engine.Log.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

// Facebook through FacebookWrapper: the Lobby's login and invite buttons, the Lobby's "me", friend list and
// feed, and NetworkEventManager's "me" at start. The sign-in stand-in logs nobody in but a test's own call.
public class FacebookTests : IDisposable
{
	/// <summary>
	/// Calling Dispose from the constructor resets the services before each test as well as after
	/// it.
	/// </summary>
	public FacebookTests() { Dispose(); }

	public void Dispose() { Game.FreshServices(); }

	// What the service answers once the player is logged in: "me" and the friends who play (FQL numbers are doubles).
	static void LogInAs(string id, string name)
	{
		FacebookAndroid.TestAccessToken = "token";
		FacebookAndroid.TestAnswers["me"] = new Hashtable { { "id", id }, { "name", name } };
		// The uid arrives as the double 7.0, yet the friend list is keyed by the string "7", so
		// the conversion must drop the fraction.
		FacebookAndroid.TestAnswers["fql.query"] = new ArrayList { new Hashtable { { "uid", 7.0 }, { "name", "Liz" }, { "pic_square", "liz.png" } } };
	}

	LoginFacebookButton login;
	InviteFriendButton invite;

	// The Lobby scene (Scenes/Lobby.prefab), with a PopupRoot holding the message popup.
	Lobby LoadLobby()
	{
		Game.Load("Lobby", "MessagePopup");
		Transform scene = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scenes/Lobby", typeof(GameObject)))).transform;
		login = scene.Find("LoginButton").GetComponent<LoginFacebookButton>();
		invite = scene.Find("InviteButton").GetComponent<InviteFriendButton>();
		Engine.Frame();
		return scene.Find("Panel").GetComponent<Lobby>();
	}

	static string Label(Component button) { return button.transform.Find("labelText").GetComponent<UILabel>().text; }
	/// <summary>
	/// Counts only exact line matches.
	/// </summary>
	static int Logged(string line) { return Engine.Log.FindAll(l => l == line).Count; }

	[Fact]
	public void LoggingInFromTheLobbyFetchesThePlayerAndFriendsAndPostsTheFeed()
	{
		Game.Start();
		Lobby lobby = LoadLobby();
		Assert.True(login.Visible);
		Assert.Equal(Localization.instance.Get("txt_LoginFacebook"), Label(login));
		Assert.False(invite.gameObject.activeSelf);

		Engine.Tap(login.gameObject);
		// With no answers set, the tap fails. The button stays shown, and neither the login flag
		// nor a feed post is recorded.
		Assert.True(login.gameObject.activeSelf);
		Assert.False(PlayerPrefs.HasKey("FBLogin"));
		Assert.Equal(0, Logged("facebook PostFeed"));

		LogInAs("42", "Jon");
		Engine.Tap(login.gameObject);
		Assert.False(login.gameObject.activeSelf);
		Assert.Equal("Jon", Manager.NetworkEventManager.PlayerName);
		Assert.Equal("Jon", Manager.UserProfileManager.PvpProfile.PlayerName);
		// The picture URL is built from the id "42" that "me" returned.
		Assert.Equal("https://graph.facebook.com/42/picture", Manager.NetworkEventManager.PlayerPic);
		Assert.Equal("Liz", lobby.FriendList.FriendDict["7"]);
		Assert.Equal(1, PlayerPrefs.GetInt("FBLogin"));
		Assert.Equal(1, Logged("facebook PostFeed"));
	}

	[Fact]
	public void InvitingFriendsTakesALiveSessionAndCompletesTheInviteAction()
	{
		Game.Start();
		LogInAs("42", "Jon");
		Manager.FacebookWrapper.Login();
		Lobby lobby = LoadLobby();
		Assert.False(login.Visible);
		Assert.Equal(Localization.instance.Get("txt_InviteFriend"), Label(invite));
		Assert.Equal("Liz", lobby.FriendList.FriendDict["7"]);

		Engine.Tap(invite.gameObject);
		Assert.Equal(1, PlayerPrefs.GetInt("InviteFBFriend"));
		Assert.Equal(1, Logged("facebook PostAppRequest"));

		// Ends the session while the Lobby is up, so the next invite posts no request and opens
		// the message popup instead.
		FacebookAndroid.logout();
		Engine.Tap(invite.gameObject);
		Assert.Equal(1, Logged("facebook PostAppRequest"));
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Massage));
	}

	[Fact]
	public void ASavedSessionNamesThePlayerWhenTheGameStarts()
	{
		Game.Start();
		Assert.Equal("Player", Manager.NetworkEventManager.PlayerName);
		LogInAs("42", "Jon");
		Manager.FacebookWrapper.Login();
		Game.Start(restart: true);
		Assert.Equal("Jon", Manager.NetworkEventManager.PlayerName);
		Assert.Equal("42", Manager.NetworkEventManager.PlayerID);

		FacebookAndroid.TestAnswers.Clear();
		Game.Start(restart: true);
		// With no answer for "me", the player id falls back to "000000".
		Assert.Equal("000000", Manager.NetworkEventManager.PlayerID);
	}
}
