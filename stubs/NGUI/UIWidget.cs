// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UIFilledSprite, UITexture) and the
// atlas and font assets they use. Widgets keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class UIWidget : MonoBehaviour {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Transform cachedTransform { get { return transform; } }

	public virtual void MakePixelPerfect() {
		Vector3 p = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

[StandIn]
public class UILabel : UIWidget {
	public string text = "";
	public UIFont font;
	public int lineWidth;
}

[StandIn]
public class UISprite : UIWidget {
	public UIAtlas atlas;
	public string spriteName = "";

	public UIAtlas.Sprite sprite {
		get {
			// A missing atlas gives a blank sprite named spriteName here, where NGUI gives null.
			UIAtlas.Sprite s = atlas == null ? null : atlas.spriteList.Find(x => x.name == spriteName);
			return s ?? new UIAtlas.Sprite { name = spriteName };
		}
	}

	public override void MakePixelPerfect() {
		base.MakePixelPerfect();
		Rect outer = sprite.outer;
		if (outer.width > 0f && outer.height > 0f) cachedTransform.localScale = new Vector3(outer.width, outer.height, 1f);
	}
}

[StandIn]
public class UIFilledSprite : UISprite {
	float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

[StandIn]
public class UITexture : UIWidget {
	public Material material;
}

[StandIn]
public class UIAtlas : MonoBehaviour {
	public class Sprite {
		public string name;
		public Rect outer;
	}

	public List<Sprite> spriteList = new List<Sprite>();
}

[StandIn]
public class UIFont : MonoBehaviour { }
