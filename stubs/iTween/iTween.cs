// Stand-in for iTween: MoveTo, ScaleBy and ValueTo run over frames with Time.deltaTime, send onupdate
// with the current value and oncomplete (with oncompleteparams) when done; pingPong loops forever.
using System;
using System.Collections;
using UnityEngine;

[StandIn]
public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInOutQuint }
	public enum LoopType { none, pingPong }

	string type;
	Hashtable args;
	Vector3 from, to;
	float duration, elapsed;
	bool reverse, stopped;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		// An odd count silently drops the last argument here, whereas iTween logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Vector3 p = target.transform.position;
		Launch(target, args, "move", p, new Vector3(Get(args, "x", p.x), Get(args, "y", p.y), Get(args, "z", p.z)));
	}

	public static void ScaleBy(GameObject target, Hashtable args) {
		Vector3 s = target.transform.localScale;
		Launch(target, args, "scale", s, Vector3.Scale(s, (Vector3)args["amount"]));
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		Launch(target, args, "value", new Vector3(Get(args, "from", 0f), 0f, 0f), new Vector3(Get(args, "to", 0f), 0f, 0f));
	}

	public static void Stop(GameObject target) { Stop(target, null); }

	public static void Stop(GameObject target, string type) {
		foreach (iTween t in target.GetComponents<iTween>()) {
			if (t.stopped || (type != null && t.type != type)) continue;
			t.stopped = true;
			Destroy(t);
		}
	}

	public static int Count(GameObject target, string type) {
		int n = 0;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.stopped && t.type == type) n++;
		return n;
	}

	static float Get(Hashtable args, string key, float fallback) {
		return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	static void Launch(GameObject target, Hashtable args, string type, Vector3 from, Vector3 to) {
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.args = args;
		t.from = from;
		t.to = to;
		// A delay key is never read, so tweens start at once, while iTween waits out a given
		// delay.
		t.duration = args.Contains("time") ? Get(args, "time", 1f) : args.Contains("speed") ? Vector3.Distance(from, to) / Get(args, "speed", 1f) : 1f;
	}

	void Update() {
		if (stopped) return;
		elapsed += Time.deltaTime;
		float p = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		float e = reverse ? 1f - p : p;
		// A missing easetype means linear in this stub, unlike iTween, whose default ease is
		// easeOutExpo.
		if ((EaseType)(args["easetype"] ?? EaseType.linear) == EaseType.easeInOutQuint)
			e = e < 0.5f ? 16f * e * e * e * e * e : 1f - Mathf.Pow(2f - 2f * e, 5f) / 2f;
		Vector3 v = from + (to - from) * e;
		if (type == "move") transform.position = v;
		else if (type == "scale") transform.localScale = v;
		else Send("onupdate", v.x);
		if (p < 1f) return;
		if ((LoopType)(args["looptype"] ?? LoopType.none) == LoopType.pingPong) {
			elapsed = 0f;
			reverse = !reverse;
			return;
		}
		stopped = true;
		Destroy(this);
		Send("oncomplete", args["oncompleteparams"]);
	}

	void Send(string key, object value) {
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[key + "target"] as GameObject;
		(target != null ? target : gameObject).SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
}
