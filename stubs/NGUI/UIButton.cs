// Stand-in for NGUI's input pieces: UICamera (highlight and selection), UIEventListener, the button
// components (UIButtonColor, UIButton, UIImageButton, UIButtonScale, UIButtonOffset, UIButtonMessage) and UISlider (which
// reports its value on Start and on each change).
using UnityEngine;

[StandIn]
public class UICamera : MonoBehaviour {
	static GameObject mSelected;

	// a touch screen hovers over nothing: no object stays highlighted
	public static bool IsHighlighted(GameObject go) { return false; }

	public static GameObject selectedObject {
		get { return mSelected; }
		set {
			if (mSelected == value) return;
			if (mSelected != null) mSelected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			mSelected = value;
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}

[StandIn]
public class UIEventListener : MonoBehaviour {
	public delegate void BoolDelegate(GameObject go, bool state);
	public BoolDelegate onPress;

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

[StandIn]
public class UIButtonColor : MonoBehaviour {
	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	Color mDefaultColor;
	bool mInit;

	void Awake() { if (tweenTarget == null) tweenTarget = gameObject; }

	public void UpdateColor(bool shouldBeEnabled, bool immediate) {
		UIWidget w = tweenTarget == null ? null : tweenTarget.GetComponent<UIWidget>();
		if (w == null) return;
		if (!mInit) { mInit = true; mDefaultColor = w.color; }
		w.color = shouldBeEnabled ? mDefaultColor : disabledColor;
	}
}

[StandIn]
public class UIButton : UIButtonColor {
	public bool isEnabled {
		get { Collider c = collider; return c != null && c.enabled; }
		set {
			Collider c = collider;
			if (c != null) c.enabled = value;
			UpdateColor(value, false);
		}
	}
}

[StandIn]
public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite, hoverSprite, pressedSprite;
}

// A click sends functionName to target.
[StandIn]
public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;
	void OnClick() { target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver); }
}

/// <summary>
/// This stub has an empty body, so buttons never scale on hover or press, unlike NGUI's
/// UIButtonScale, which tweens the target's scale.
/// </summary>
[StandIn]
public class UIButtonScale : MonoBehaviour { }

/// <summary>
/// This stub has an empty body, unlike NGUI's UIButtonOffset, which moves the target on hover and
/// press.
/// </summary>
[StandIn]
public class UIButtonOffset : MonoBehaviour { }

[StandIn]
public class UISlider : MonoBehaviour {
	public Transform thumb;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps;
	float mValue = 1f;

	void Start() { Notify(); }

	public float sliderValue {
		get { return mValue; }
		// A new value moves no thumb or foreground here, unlike NGUI's UISlider, which updates
		// them on each change.
		set {
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (v == mValue) return;
			mValue = v;
			Notify();
		}
	}

	void Notify() {
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
	}
}
