// Stand-in for Unity's runtime services: Time, PlayerPrefs (in memory), Debug (standard output),
// Application and levels, Screen, Input, GUI (draws nothing), SystemInfo, LayerMask, the device's
// network reachability, WWW (no network here) and the Java bridge (no Java VM here: calls answer defaults).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		static float frameDelta;
		internal static bool inFixed;
		internal static float fixedTime, now;
		/// <summary>
		/// Unity's realtimeSinceStartup follows the wall clock; here it grows only by the unscaled
		/// dt that each Advance call gets.
		/// </summary>
		public static float timeScale = 1f, fixedDeltaTime = 0.02f, realtimeSinceStartup;
		public static int renderedFrameCount;
		public static float time { get { return inFixed ? fixedTime : now; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
		/// <summary>
		/// Unity smooths this over recent frames; here it is just the last frame's scaled delta.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDelta; } }

		internal static void Advance(float dt) {
			frameDelta = dt * timeScale;
			now += frameDelta;
			realtimeSinceStartup += dt;
			renderedFrameCount++;
		}
		internal static void Reset() {
			frameDelta = fixedTime = now = realtimeSinceStartup = 0;
			renderedFrameCount = 0;
			timeScale = 1f;
			inFixed = false;
		}
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		static T Get<T>(string key, T defaultValue) {
			object v;
			return prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
	}

	public static class Debug {
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		static void Write(string level, object message) {
			string line = level + (message == null ? "Null" : message.ToString());
			Engine.Log.Add(line);
			Console.WriteLine(line);
		}
	}

	public enum RuntimePlatform { Android }

	public static class Application {
		public static string loadedLevelName = "";
		public static int loadedLevel;
		public static bool runInBackground;
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Fixed to Android, while Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevel(name); }
		/// <summary>
		/// These only log, while Unity opens the URL in a browser and Quit ends the player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone;
	}

	public static class Screen {
		public static int width = 960, height = 640;
	}

	public enum KeyCode { Escape = 27 }

	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
	}

	public static class GUI {
		public static Color color = Color.white;
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view) { return scroll; }
		public static void EndScrollView() { }
	}

	public static class SystemInfo {
		/// <summary>
		/// A new identifier each process, unlike Unity's, which stays the same for a device.
		/// </summary>
		static readonly string id = Guid.NewGuid().ToString("N");
		public static string deviceUniqueIdentifier { get { return id; } }
	}

	public struct LayerMask {
		/// <summary>
		/// Only Unity's built-in layer names are known here, so a layer a project defines gives -1,
		/// while Unity gives its index.
		/// </summary>
		public static int NameToLayer(string name) {
			switch (name) {
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "UI": return 5;
				default: return -1;
			}
		}
	}

	public enum iPhoneNetworkReachability { ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class iPhoneSettings {
		public static iPhoneNetworkReachability internetReachability { get { return iPhoneNetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public class WWW : IDisposable {
		public WWW(string url) { }
		public bool isDone { get { return true; } }
		public Texture2D texture { get { return null; } }
		public string error { get { return "no network"; } }
		public void Dispose() { }
	}

	// Every call answers the default of its type; a Java object answer is another such object.
	public class AndroidJavaObject : IDisposable {
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string method, params object[] args) { }
		public T Call<T>(string method, params object[] args) { return Default<T>(); }
		public void CallStatic(string method, params object[] args) { }
		public T CallStatic<T>(string method, params object[] args) { return Default<T>(); }
		public void Dispose() { }
		static T Default<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
