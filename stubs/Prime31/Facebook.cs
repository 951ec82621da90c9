// Stand-in for Prime31's Facebook plug-in for Android (FacebookAndroid, FacebookManager, Facebook, HTTPVerb,
// ResultLogger). No sign-in service here: nobody is logged in, a login fails (always before init), and graph
// and REST requests fail unless a test's own call supplies a login (FacebookAndroid.TestAccessToken) or an
// answer (FacebookAndroid.TestAnswers, by graph path or REST method).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public enum HTTPVerb { GET }
}

public static class FacebookManager {
	public static System.Action loginSucceededEvent;
	public static Action<string> loginFailedEvent;
	public static Action<object> customRequestReceivedEvent;
	public static Action<string> customRequestFailedEvent;
}

public static class FacebookAndroid {
	public static string TestAccessToken;
	public static readonly Dictionary<string, object> TestAnswers = new Dictionary<string, object>();
	static string accessToken, appId;

	public static void init(string appId) { FacebookAndroid.appId = appId; }
	public static bool isSessionValid() { return accessToken != null; }
	public static string getAccessToken() { return accessToken; }
	public static void logout() { accessToken = null; }
	/// <summary>
	/// No dialog appears and no event follows, where the plug-in opens a Facebook dialog.
	/// </summary>
	public static void showDialog(string dialogType, Dictionary<string, string> parameters) { }

	public static void login() {
		accessToken = appId != null ? TestAccessToken : null;
		if (accessToken != null) FacebookManager.loginSucceededEvent?.Invoke();
		else FacebookManager.loginFailedEvent?.Invoke("not logged in");
	}

	public static void loginWithRequestedPermissions(string[] permissions, string urlSchemeSuffix) { login(); }
	/// <summary>
	/// Here and in graphRequest the HTTP method and parameters are ignored; only the method name or
	/// path picks the answer, where the plug-in sends them all.
	/// </summary>
	public static void restRequest(string restMethod, string httpMethod, Dictionary<string, string> parameters) { Reply(restMethod); }
	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters) { Reply(graphPath); }

	static void Reply(string request) {
		object result;
		string error = Answer(request, out result);
		if (error == null) FacebookManager.customRequestReceivedEvent?.Invoke(result);
		else FacebookManager.customRequestFailedEvent?.Invoke(error);
	}

	internal static string Answer(string request, out object result) {
		result = null;
		if (accessToken == null) return "not logged in";
		return TestAnswers.TryGetValue(request, out result) ? null : "no answer for " + request;
	}
}

public class Facebook {
	public static readonly Facebook instance = new Facebook();

	public void graphRequest(string path, Prime31.HTTPVerb verb, Action<string, object> completionHandler) {
		object result;
		string error = FacebookAndroid.Answer(path, out result);
		completionHandler(error, result);
	}
}

public static class ResultLogger {
	public static void logObject(object result) { Debug.Log(result); }
}
