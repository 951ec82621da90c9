// Stand-in for ex2D: exSprite keeps its color; exSpriteAnimation plays named animation states, each
// given as a clip line "name length [wrapMode]". A playing state's time keeps counting past its
// length; a Once state is no longer playing once its length has passed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[StandIn]
public class exSprite : MonoBehaviour {
	public Color color = Color.white;
}

public class exSpriteAnimState {
	internal bool playing;
	internal float start;
	public string name;
	public float length;
	public WrapMode wrapMode;
	public float time { get { return playing ? Time.time - start : 0f; } }
	internal bool Running { get { return playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); } }
}

[StandIn]
public class exSpriteAnimation : MonoBehaviour {
	public string[] clips = new string[0];
	List<exSpriteAnimState> states;

	List<exSpriteAnimState> States {
		get {
			if (states == null) {
				states = new List<exSpriteAnimState>();
				foreach (string clip in clips) {
					string[] parts = clip.Split(' ');
					states.Add(new exSpriteAnimState {
						name = parts[0],
						length = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f,
						wrapMode = parts.Length > 2 ? (WrapMode)Enum.Parse(typeof(WrapMode), parts[2]) : WrapMode.Once
					});
				}
			}
			return states;
		}
	}

	public exSpriteAnimState defaultAnimation { get { return States.Count > 0 ? States[0] : null; } }

	public exSpriteAnimState GetAnimation(string name) { return States.Find(s => s.name == name); }

	public void Play(string name) {
		Stop();
		exSpriteAnimState s = GetAnimation(name);
		if (s == null) return;
		s.playing = true;
		s.start = Time.time;
	}

	public bool IsPlaying(string name) {
		exSpriteAnimState s = GetAnimation(name);
		return s != null && s.Running;
	}

	public void Stop() { foreach (exSpriteAnimState s in States) s.playing = false; }
}
