// Stand-in for ex2D: exSprite keeps its color; exSpriteAnimation plays named animation states, each
// given as a clip line "name length [wrapMode]" and timed as Unity's AnimationState is. A playing
// state's time keeps counting past its length; a Once state is no longer playing once its length has passed.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class exSprite : MonoBehaviour {
	public Color color = Color.white;
}

public class exSpriteAnimState : AnimationState { }

[StandIn]
public class exSpriteAnimation : MonoBehaviour {
	public string[] clips = new string[0];
	List<exSpriteAnimState> states;

	List<exSpriteAnimState> States { get { return states ?? (states = AnimationState.Read<exSpriteAnimState>(clips, WrapMode.Once)); } }

	public exSpriteAnimState defaultAnimation { get { return States.Count > 0 ? States[0] : null; } }

	public exSpriteAnimState GetAnimation(string name) { return States.Find(s => s.name == name); }

	public void Play(string name) {
		Stop();
		exSpriteAnimState s = GetAnimation(name);
		if (s == null) return;
		s.playing = true;
		s.time = 0f;
	}

	public bool IsPlaying(string name) {
		exSpriteAnimState s = GetAnimation(name);
		return s != null && s.Running;
	}

	public void Stop() { foreach (exSpriteAnimState s in States) s.playing = false; }
}
