/*
 * Holds a map point's key string, which MapPanel reads on click, and an icon sprite.
 */
using UnityEngine;

public class MapPoint : MonoBehaviour {
	
	[SerializeField]
	private string pointKey;
	
	public string PointKey {
		get{ return pointKey; }
		set{ pointKey = value; }
	}
	
	[SerializeField]
	private UISprite icon;
	
	public UISprite Icon {
		get{ return icon; }
		set{ icon = value; }
	}
}
