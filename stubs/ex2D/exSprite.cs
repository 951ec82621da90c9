// Stand-in for ex2D: exSprite keeps its color; exSpriteAnimation plays its named animation states
// for their length. A state's time keeps counting past its length; a Once state then stops playing.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class exSprite : MonoBehaviour {
	public Color color = Color.white;
}

public class exSpriteAnimState {
	public string name;
	public float length;
	public WrapMode wrapMode = WrapMode.Once;
	public float time;
}

[StandIn]
public class exSpriteAnimation : MonoBehaviour {
	public exSpriteAnimState defaultAnimation;
	public List<exSpriteAnimState> animations = new List<exSpriteAnimState>();
	exSpriteAnimState playing;

	public exSpriteAnimState GetAnimation(string name) { return animations.Find(s => s.name == name); }

	public void Play(string name) {
		playing = GetAnimation(name);
		if (playing != null) playing.time = 0f;
	}

	public bool IsPlaying(string name) { return playing != null && playing.name == name; }

	public void Stop() { playing = null; }

	void Update() {
		if (playing == null) return;
		playing.time += Time.deltaTime;
		if (playing.time > playing.length && (playing.wrapMode == WrapMode.Once || playing.wrapMode == WrapMode.Default)) playing = null;
	}
}
