// Stand-in for 2D Toolkit (tk2d): sprites draw through a Renderer and keep their collection, sprite id,
// color and size; an animated sprite plays its clips (each a line "name fps wrapMode frame...", a frame
// being its eventInfo or "-") over frames, calling its event delegate on frames that carry eventInfo
// and its completion delegate when a clip that does not loop ends.
using System;
using System.Globalization;
using tk2dRuntime;
using UnityEngine;

[StandIn]
public class tk2dSpriteCollectionData : MonoBehaviour {
	public string[] spriteNames = new string[0];
}

[StandIn]
public class tk2dBaseSprite : MonoBehaviour, ISpriteCollectionForceBuild {
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;

	void Awake() { if (renderer == null) gameObject.AddComponent<Renderer>(); }

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) {
		Collection = newCollection;
		spriteId = newSpriteId;
	}

	public int GetSpriteIdByName(string name) {
		return Collection == null ? -1 : System.Array.IndexOf(Collection.spriteNames, name);
	}

	public bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) { return Collection == spriteCollection; }

	// The mesh is the renderer's work; there is nothing to rebuild here.
	public void ForceBuild() { }
}

[StandIn]
public class tk2dSprite : tk2dBaseSprite { }

[StandIn]
public class tk2dSlicedSprite : tk2dBaseSprite {
	public Vector2 dimensions;
}

public class tk2dSpriteAnimationFrame {
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip {
	public float fps;
	public WrapMode wrapMode;
	public tk2dSpriteAnimationFrame[] frames;
}

[StandIn]
public class tk2dAnimatedSprite : tk2dSprite {
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public string[] clips = new string[0];
	public int clipId;
	public bool playAutomatically;
	public AnimationCompleteDelegate animationCompleteDelegate;
	public AnimationEventDelegate animationEventDelegate;
	tk2dSpriteAnimationClip clip;
	float clipTime;
	int frame;

	public bool Playing { get; private set; }

	void Start() { if (playAutomatically) Play(); }

	public void Play() {
		clip = clipId >= 0 && clipId < clips.Length ? Clip(clips[clipId]) : null;
		clipTime = 0f;
		frame = -1;
		Playing = true;
	}

	void Update() {
		if (!Playing) return;
		int count = clip == null ? 0 : clip.frames.Length;
		bool loop = clip != null && clip.wrapMode == WrapMode.Loop;
		clipTime += Time.deltaTime;
		int target = count == 0 ? 0 : (int)(clipTime * clip.fps);
		if (!loop) target = Mathf.Min(target, count - 1);
		while (frame < target) {
			frame++;
			if (count == 0) break;
			tk2dSpriteAnimationFrame f = clip.frames[frame % count];
			if (!string.IsNullOrEmpty(f.eventInfo) && animationEventDelegate != null) animationEventDelegate(this, clip, f, frame % count);
		}
		if (loop || (count > 0 && clipTime < count / clip.fps)) return;
		Playing = false;
		if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
	}

	static tk2dSpriteAnimationClip Clip(string line) {
		string[] parts = line.Split(' ');
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { fps = float.Parse(parts[1], CultureInfo.InvariantCulture), wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), parts[2]) };
		clip.frames = new tk2dSpriteAnimationFrame[parts.Length - 3];
		for (int i = 0; i < clip.frames.Length; i++) clip.frames[i] = new tk2dSpriteAnimationFrame { eventInfo = parts[i + 3] == "-" ? "" : parts[i + 3] };
		return clip;
	}
}
