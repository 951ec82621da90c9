// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenColor, TweenAlpha) and
// ActiveAnimation: a tween runs over frames in real time (NGUI's tweens ignore the time scale) and,
// when done, sends callWhenFinished to eventReceiver.
using AnimationOrTween;
using UnityEngine;

[StandIn]
public abstract class UITweener : MonoBehaviour {
	public enum Method { Linear, EaseIn, EaseInOut }
	public enum Style { Once }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float mTime, mReal = -1f;

	void OnEnable() { mReal = -1f; }

	public void Reset() {
		mTime = 0f;
		OnUpdate(0f, false);
	}

	void Update() {
		mTime += mReal < 0f ? 0f : Time.realtimeSinceStartup - mReal;
		mReal = Time.realtimeSinceStartup;
		float t = mTime - delay;
		if (t < 0f) return;
		float f = duration > 0f ? Mathf.Min(t / duration, 1f) : 1f;
		bool done = f >= 1f;
		if (method == Method.EaseIn) f = f * f;
		else if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
		OnUpdate(f, done);
		if (!done) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mTime = 0f;
		comp.enabled = true;
		return comp;
	}
}

[StandIn]
public class TweenPosition : UITweener {
	public Vector3 from, to;
	public Transform cachedTransform { get { return transform; } }
	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }
	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }
}

[StandIn]
public class TweenScale : UITweener {
	public Vector3 from = Vector3.one, to = Vector3.one;
	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }
}

[StandIn]
public class TweenColor : UITweener {
	public Color from = Color.white, to = Color.white;
	protected override void OnUpdate(float factor, bool isFinished) {
		// Only a UIWidget is tinted; NGUI's TweenColor also tints a renderer's material or a
		// light.
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}

[StandIn]
public class TweenAlpha : UITweener {
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float factor, bool isFinished) {
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.alpha = Mathf.Lerp(from, to, factor);
	}
}

public static class ActiveAnimation {
	/// <summary>
	/// The direction is ignored and nothing is returned: the clip that Play() picks runs forward,
	/// where NGUI plays it in the given direction and returns an ActiveAnimation.
	/// </summary>
	public static void Play(Animation anim, Direction playDirection) {
		anim.Play();
	}
}
