/*
 * A Unity component that forwards session, login, dialog and request calls straight to the
 * FacebookAndroid plugin. The dialog helpers build string parameter dictionaries, often from
 * localized text, and all of them go through ShowDialog. PostAppRequest also records a completed
 * action and logs an analytics event.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookWrapper : MonoBehaviour {

	/// <summary>
	/// Treats error and result as exclusive: a non-null error is logged as an error and the result
	/// is ignored, otherwise the result goes to ResultLogger.
	/// </summary>
	void completionHandler( string error, object result )
	{
		if( error != null )
			Debug.LogError( error );
		else
		ResultLogger.logObject( result );
	}

	public void Init( string appId )
	{
		FacebookAndroid.init( appId );
	}
	
	public bool IsSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	public string GetAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}

	public void Login()
	{
		FacebookAndroid.login();
	}


	public void LoginWithRequestedPermissions( string[] permissions)
	{
		// Passes null as the second argument, so nothing beyond the permission list is supplied.
		FacebookAndroid.loginWithRequestedPermissions( permissions, null );
	}

	public void logout()
	{
		FacebookAndroid.logout();
	}
	
	
	public void ShowPostMessageDialog()
	{
		// Null parameters open the publish dialog with no prefilled fields.
		ShowDialog( "stream.publish", null );
	}
	
	public void ShowPostMessageDialogWithOptions( string link, string linkName, string linkToImage, string caption )
	{
		// Null arguments are still added as keys with null values, not left out.
		Dictionary<string,string> args = new Dictionary<string,string>{ { "link", link}, { "name", linkName}, { "picture", linkToImage}, { "caption", caption} };
		ShowDialog( "stream.publish", args );
	}
	
	public void PostAppRequest()
	{
		Debug.Log("facebook PostAppRequest");

		Localization loc = Localization.instance;
		Dictionary<string,string> args = new Dictionary<string, string>();
		args.Add("app_id", "YOUR_FACEBOOK_APP_ID");
		// Joins two localized strings with a space and ends with "!", so "Play" and "Game" give
		// "Play Game!".
		args.Add("message", loc.Get("txt_FBRequestContent") + " " + loc.Get("txt_GameTitle") + "!");
		args.Add("filters", "all");

		ShowDialog( "apprequests", args );
		
		// Both calls run as soon as ShowDialog returns, without waiting for any dialog result.
		Manager.M2Wrapper.CompleteAction("InviteFBFriend");

		Muneris.LogEvent("Invite Facebook Friends");
	}
	
	
	public void PostFeed()
	{
		Debug.Log("facebook PostFeed");
		Localization loc = Localization.instance;
		Dictionary<string,string> args = new Dictionary<string, string>();
		args.Add("app_id", "YOUR_FACEBOOK_APP_ID");
		args.Add("name", loc.Get("txt_FBFeedTitle"));
		args.Add("picture", "http://apps.game-studio.example/GD2/appicon/GD2_appicon_200.png");
		args.Add("caption", loc.Get("txt_FBFeedCaption"));
		args.Add("description", loc.Get("txt_FBFeedContent"));
		// The link depends on the current store; for any other store value no link key is added.
		if(Manager.CurrentStore == "Google")
		{
			args.Add("link", "https://play.google.com/store/apps/details?id=com.pelmevel.google.thor");
		} 
		else if(Manager.CurrentStore == "Amazon")
		{
			args.Add("link", "http://www.amazon.com/Web-Prancer-Valvavans-Defense-2/dp/B00AMCRF4K/ref=pd_sim_mas_3");
		}
		ShowDialog( "feed", args );
	}
	
	/// <summary>
	/// The post-message helpers, PostAppRequest and PostFeed all route through here.
	/// </summary>
	public void ShowDialog( string dialogType, Dictionary<string,string> parameters)
	{
		FacebookAndroid.showDialog( dialogType, parameters );
	}
	
	
	public void RestRequest( string restMethod, string httpMethod, Dictionary<string,string> parameters)
	{
		FacebookAndroid.restRequest( restMethod, httpMethod, parameters );
	}
	
	
	public void GraphRequest( string graphPath, string httpMethod, Dictionary<string,string> parameters )
	{
		FacebookAndroid.graphRequest( graphPath, httpMethod, parameters );
	}
}
