// Stand-in for NGUI's Localization: key = value language files (TextAssets under Resources/Localization),
// the current language (kept in PlayerPrefs "Language" and restored on Awake), and the OnLocalize
// broadcast when it changes.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class Localization : MonoBehaviour {
	static Localization mInstance;
	public TextAsset[] languages = new TextAsset[0];
	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance {
		get {
			if (mInstance == null) mInstance = (Localization)FindObjectOfType(typeof(Localization));
			if (mInstance == null) {
				GameObject go = new GameObject("_Localization");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	void Awake() {
		if (mInstance == null) mInstance = this;
		string saved = PlayerPrefs.GetString("Language");
		if (saved.Length > 0) currentLanguage = saved;
	}

	public string currentLanguage {
		get { return mLanguage; }
		set {
			if (mLanguage == value) return;
			TextAsset asset = null;
			foreach (TextAsset a in languages) if (a != null && a.name == value) asset = a;
			if (asset == null) asset = Resources.Load("Localization/" + value, typeof(TextAsset)) as TextAsset;
			if (asset == null) return;
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			mDictionary = Read(asset);
			foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
				if (go.transform.parent == null) go.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public string Get(string key) {
		string value;
		return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
	}

	public string Get(string key, int languageIndex) {
		string value;
		return key != null && Read(languages[languageIndex]).TryGetValue(key, out value) ? value : key;
	}

	static Dictionary<string, string> Read(TextAsset asset) {
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string line in asset.text.Split('\n')) {
			int eq = line.IndexOf('=');
			if (eq > 0) dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
