/*
 * Compares the stored last-run version with the current version when the component starts, and
 * only logs the outcome. Both strings must contain the pattern "v<digits>.<digits>.<digits>
 * (<letter>)". They are then turned into numeric parts and compared part by part.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class VersionControl : MonoBehaviour {

	private bool endVersionControl = false;

	public VersionControl() {

	}

	// Use this for initialization
	public void Start () {
		ProcessVersionControl();		
	}

	public void ProcessVersionControl() {
		string lastVersion = Manager.UserProfileManager.LastVersion;
		string currentVersion = Manager.Version;

		Debug.Log(lastVersion + " " + currentVersion);

		if(CheckVersionFormat(lastVersion) && CheckVersionFormat(currentVersion)) {
			Debug.Log("IsVersionUpdate " + IsVersionUpdate(lastVersion, currentVersion));
		} else {
			Debug.Log("format is incorrect in one of the version " + lastVersion + ", " + currentVersion);
		}

		endVersionControl = true;
	}

	bool CheckVersionFormat(string version) {
		// IsMatch finds the pattern anywhere in the string, ignoring case.
		string strRegex = @"(v\d+.\d+.\d+ \([a-z]\))";		// v0.18.0 (c)
    	Regex re = new Regex(strRegex, RegexOptions.IgnoreCase);

    	bool match = re.IsMatch(version);
    	return match;
	}

	/// <summary>
	/// Example: "v0.18.0 (c)" splits on the space, then on dots into "v0", "18", "0". The leading
	/// "v" is dropped, giving [0, 18, 0].
	/// </summary>
	List<int> FormatVersion(string version) {
		List<int> intVersion = new List<int>();
		string[] splitVersion = version.Split(' ');
		if(splitVersion.Length > 1) {
			splitVersion = splitVersion[0].Split('.');
		}

		for(int i=0; i < splitVersion.Length; i++) {
			intVersion.Add(int.Parse((i==0)? splitVersion[i].Substring(1) : splitVersion[i]));
		}

		return intVersion;
	}

	/// <summary>
	/// Major, then minor, then patch decide in order; equal versions give false, and "v0.18.0" to
	/// "v0.18.1" gives true.
	/// </summary>
	public bool IsVersionUpdate(string fromVersion, string toVersion) {
		List<int> splitFromVersion = FormatVersion(fromVersion);
		List<int> splitToVersion = FormatVersion(toVersion);


		if(splitToVersion[0] > splitFromVersion[0]) {	//new version >> v1.0.0 >>>>> v2.0.0
			return true;
		}
		if(splitToVersion[0] < splitFromVersion[0]) {
			return false;
		}

		if(splitToVersion[1] > splitFromVersion[1]) {	//new version >> v1.0.0 >>>>> v1.1.0
			Debug.Log("1");
			return true;
		}
		if(splitToVersion[1] < splitFromVersion[1]) {
			return false;
		}

		if(splitToVersion[2] > splitFromVersion[2]) {	//new version >> v1.0.0 >>>>> v1.0.1
			Debug.Log("2");
			return true;
		}

		return false;
	}
}
