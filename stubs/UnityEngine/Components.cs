// Stand-in for Unity's built-in components and assets: audio (plays silently for the clip's length),
// legacy Animation (named states that play for their length), colliders and rigidbodies (boxes that
// Engine turns into trigger and collision messages), renderers, materials, textures and the camera.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	// A blank clip: no samples, so its length is zero.
	public class AudioClip : Object {
		public float length { get { return 0f; } }
	}

	public class AudioListener : Behaviour {
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		float startedAt = -1f;
		/// <summary>
		/// Every clip here has length zero, so without loop isPlaying turns false right after Play,
		/// where Unity reports true for the clip's length.
		/// </summary>
		public bool isPlaying { get { return startedAt >= 0 && (loop || (clip != null && Time.time - startedAt < clip.length)); } }
		public void Play() { startedAt = Time.time; }
		public void Stop() { startedAt = -1f; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationState {
		internal bool playing;
		float baseTime, since, rate = 1f;
		public string name;
		public float length;
		public WrapMode wrapMode;
		public float time {
			get { return playing ? baseTime + (Time.time - since) * rate : baseTime; }
			set { baseTime = value; since = Time.time; }
		}
		public float speed { get { return rate; } set { baseTime = time; since = Time.time; rate = value; } }
		internal bool Running { get { return playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.ClampForever || wrapMode == WrapMode.PingPong || time < length); } }

		// A view names the clips of the legacy Animation (and of ex2D's exSpriteAnimation) as "name length [wrapMode]" (seconds).
		internal static List<T> Read<T>(string[] clips, WrapMode wrap) where T : AnimationState, new() {
			List<T> states = new List<T>();
			foreach (string clip in clips) {
				string[] parts = clip.Split(' ');
				states.Add(new T { name = parts[0], length = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 1f, wrapMode = parts.Length > 2 ? (WrapMode)Enum.Parse(typeof(WrapMode), parts[2]) : wrap });
			}
			return states;
		}
	}

	public class Animation : Behaviour, IEnumerable {
		[SerializeField] string[] clips = new string[0];
		public WrapMode wrapMode;
		List<AnimationState> states;

		List<AnimationState> States { get { return states ?? (states = AnimationState.Read<AnimationState>(clips, wrapMode)); } }
		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Running; }
		public bool Play() { return States.Count > 0 && Play(States[0].name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode) {
			AnimationState s = this[name];
			if (s == null) return false;
			// All states stop and rewind, so a clip already playing starts over, where Unity's
			// Play leaves it at its current time.
			Stop();
			s.playing = true;
			s.time = 0;
			return true;
		}
		public void Stop() { foreach (AnimationState s in States) { s.playing = false; s.time = 0; } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
	}

	public class Collider : Component {
		[SerializeField] bool enabledFlag = true;
		public bool isTrigger;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds {
			get {
				// Rotation is ignored: the box keeps its scaled size along the world axes, where
				// Unity's bounds enclose the rotated box.
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	// Bodies are moved by the game's code only: nothing moves them by itself, so a sleeping body has nothing to stop.
	public class Rigidbody : Component {
		public void Sleep() { }
	}

	public class Collision { }

	public class Shader : Object {
		/// <summary>
		/// Any name gives a new shader, where Unity gives null for a name it lacks.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Renderer : Component {
		[SerializeField] bool enabledFlag = true;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 1f;
		public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
		public static Camera mainCamera { get { return main; } }
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 d = p - transform.position;
			float scale = Screen.height / (2f * orthographicSize);
			return new Vector3(Screen.width / 2f + d.x * scale, Screen.height / 2f + d.y * scale, d.z);
		}
	}
}
