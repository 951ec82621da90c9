// Stand-in for what the Unity engine does by itself and a game never calls: the object world, the
// lifecycle messages, frames with a fixed step, coroutines, Invoke, Destroy, Instantiate, levels,
// trigger and collision messages, and blank placeholders for unset art fields. The host (the example,
// the tests) drives it through the public members of Engine; nothing in src/ calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static float FrameTime = 1f / 30f;
		public static readonly List<string> Log = new List<string>();
		public static event Action<string> LevelLoaded;

		internal static bool BuildingAsset;
		internal static int frame;
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Pending> invokes = new List<Pending>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly HashSet<long> contacts = new HashSet<long>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static readonly List<string> levels = new List<string>();
		static string pendingLevel;
		static AsyncOperation pendingLoad;
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();

		class Pending { public MonoBehaviour owner; public string method; public float at; }

		// ---- host side ----
		// Clears the world; a restart of the game on the same device keeps the saved PlayerPrefs.
		public static void Reset(bool keepPlayerPrefs) {
			foreach (GameObject go in scene) foreach (Transform t in go.transform.Tree()) {
				t.owner.destroyed = true;
				foreach (Component c in t.owner.components) c.destroyed = true;
			}
			scene.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); contacts.Clear();
			keysDown.Clear(); keysUp.Clear(); keysPressed.Clear();
			Log.Clear();
			LevelLoaded = null;
			pendingLevel = null;
			pendingLoad = null;
			frame = 0;
			Time.Reset();
			if (!keepPlayerPrefs) PlayerPrefs.DeleteAll();
			Resources.Clear();
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
		}

		public static void StartScene(string level) {
			Application.loadedLevelName = level;
			Application.loadedLevel = LevelIndex(level);
		}

		public static void PressKey(KeyCode key) { keysPressed.Add(key); }

		// A touch on an object, as NGUI's UICamera passes it on: it reaches an active object through its enabled collider.
		// A tap presses, releases and clicks; a held button is pressed, and released later.
		public static void Tap(GameObject go) {
			if (!Touchable(go)) return;
			Send(go, "OnPress", true, SendMessageOptions.DontRequireReceiver, false);
			Send(go, "OnPress", false, SendMessageOptions.DontRequireReceiver, false);
			Send(go, "OnClick", null, SendMessageOptions.DontRequireReceiver, false);
		}

		public static void Press(GameObject go, bool pressed) {
			if (Touchable(go)) Send(go, "OnPress", pressed, SendMessageOptions.DontRequireReceiver, false);
		}

		static bool Touchable(GameObject go) {
			Collider c = go.GetComponent<Collider>();
			return go.activeInHierarchy && c != null && c.enabled;
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void RunFor(float seconds) { Frames(Mathf.CeilToInt(seconds / FrameTime)); }

		public static void Frame() {
			frame++;
			keysUp = keysDown;
			keysDown = keysPressed;
			keysPressed = new HashSet<KeyCode>();
			Time.Advance(FrameTime);
			foreach (MonoBehaviour b in Live()) {
				if (!b.started && b.live) {
					b.started = true;
					Run(b, "Start");
				}
			}
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "FixedUpdate", null, false);
				Physics();
				Time.inFixed = false;
				StepCoroutines(typeof(WaitForFixedUpdate));
			}
			foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "Update", null, false);
			foreach (Pending p in invokes.ToArray()) {
				if (p.owner == null) { invokes.Remove(p); continue; }
				if (Time.time < p.at) continue;
				invokes.Remove(p);
				Call(p.owner, p.method, null, false);
			}
			StepCoroutines(null);
			foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "LateUpdate", null, false);
			StepCoroutines(typeof(WaitForEndOfFrame));
			foreach (KeyValuePair<Object, float> d in doomed.ToArray()) {
				if (d.Value <= Time.time) {
					doomed.Remove(d);
					DestroyNow(d.Key);
				}
			}
			if (pendingLevel != null) LoadPendingLevel();
		}

		static List<MonoBehaviour> Live() {
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours) if (b.live && !b.destroyed) live.Add(b);
			return live;
		}

		// ---- levels ----
		internal static AsyncOperation LoadLevel(string level) {
			pendingLevel = level;
			pendingLoad = new AsyncOperation();
			return pendingLoad;
		}

		/// <summary>
		/// An index is the order in which a level is first named here, from zero, not its place in
		/// the build settings that Unity's loadedLevel reports.
		/// </summary>
		static int LevelIndex(string level) {
			if (!levels.Contains(level)) levels.Add(level);
			return levels.IndexOf(level);
		}

		static void LoadPendingLevel() {
			string level = pendingLevel;
			AsyncOperation op = pendingLoad;
			pendingLevel = null;
			foreach (GameObject go in scene.ToArray()) if (go.transform.parent == null && !go.kept) DestroyNow(go);
			StartScene(level);
			if (LevelLoaded != null) LevelLoaded(level);
			foreach (GameObject go in scene.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Call(c, "OnLevelWasLoaded", Application.loadedLevel, false);
			}
			op.isDone = true;
		}

		// ---- objects ----
		internal static void Register(GameObject go) {
			if (!go.isAsset) scene.Add(go);
		}

		internal static Component Attach(GameObject go, Type type) {
			if (type == null) return null;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			if (c is MonoBehaviour && !go.isAsset) behaviours.Add((MonoBehaviour)c);
			return c;
		}

		// Awake, OnEnable and OnDisable as the object tree's active and enabled flags now stand.
		internal static void Refresh(GameObject go) {
			if (go.isAsset || go.destroyed) return;
			foreach (Transform t in go.transform.Tree()) {
				GameObject o = t.owner;
				bool active = o.activeInHierarchy;
				foreach (Component c in o.components.ToArray()) {
					if (c.destroyed || o.destroyed) continue;
					if (active && !c.awoken) {
						c.awoken = true;
						Run(c, "Awake");
					}
					bool should = active && (!(c is Behaviour) || ((Behaviour)c).enabled) && !c.destroyed;
					if (should && !c.live) {
						c.live = true;
						Run(c, "OnEnable");
					} else if (!should && c.live) {
						c.live = false;
						Run(c, "OnDisable");
					}
					if (!active) StopCoroutines(c as MonoBehaviour, null);
				}
			}
		}

		internal static void Keep(Object o) {
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go != null) go.transform.root.gameObject.kept = true;
		}

		internal static void Destroy(Object o, float delay) {
			if ((object)o != null) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.destroyed) return;
			GameObject go = o as GameObject;
			if (go == null) {
				Component c = o as Component;
				if (c == null || c is Transform) { o.destroyed = true; return; }
				Teardown(c);
				c.owner.components.Remove(c);
				return;
			}
			List<Transform> tree = new List<Transform>(go.transform.Tree());
			foreach (Transform t in tree) foreach (Component c in t.owner.components.ToArray()) Teardown(c);
			foreach (Transform t in tree) {
				t.owner.destroyed = true;
				t.destroyed = true;
				scene.Remove(t.owner);
			}
			if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
		}

		static void Teardown(Component c) {
			if (c.destroyed) return;
			if (c.live) {
				c.live = false;
				Run(c, "OnDisable");
			}
			if (c.awoken) Run(c, "OnDestroy");
			c.destroyed = true;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				behaviours.Remove(b);
				StopCoroutines(b, null);
				CancelInvoke(b, null);
			}
		}

		internal static GameObject Find(string path) {
			string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in scene) {
				if (go.name != parts[0] || !go.activeInHierarchy || (path.StartsWith("/") && go.transform.parent != null)) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in scene) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		internal static Component[] Collect(GameObject go, Type type, bool children, bool includeInactive) {
			List<Component> found = new List<Component>();
			foreach (Transform t in children ? go.transform.Tree() : new[] { go.transform }) {
				if (!includeInactive && children && !t.owner.activeInHierarchy) continue;
				foreach (Component c in t.owner.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}

		internal static T[] Collect<T>(GameObject go, bool children, bool includeInactive) where T : class {
			return Array.ConvertAll(Collect(go, typeof(T), children, includeInactive), c => c as T);
		}

		internal static Type TypeNamed(string name) {
			Type t;
			if (!types.TryGetValue(name, out t)) {
				Assembly a = typeof(Engine).Assembly;
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				types[name] = t;
			}
			return t;
		}

		// ---- copies ----
		internal static Object Instantiate(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool building = BuildingAsset;
			BuildingAsset = false;
			GameObject copy = CopyTree(source.transform, null, map);
			BuildingAsset = building;
			foreach (KeyValuePair<Object, Object> kv in map) {
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			}
			copy.name = source.name + "(Clone)";
			Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(Transform t, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(t.name);
			go.activeSelfFlag = t.owner.activeSelfFlag;
			go.layer = t.owner.layer;
			map[t.owner] = go;
			map[t] = go.transform;
			if (parent != null) {
				go.transform.parentT = parent;
				parent.children.Add(go.transform);
			}
			go.transform.localPosition = t.localPosition;
			go.transform.localRotation = t.localRotation;
			go.transform.localScale = t.localScale;
			foreach (Component c in t.owner.components) {
				if (!(c is Transform) && !c.destroyed) map[c] = Attach(go, c.GetType());
			}
			foreach (Transform child in t.children.ToArray()) CopyTree(child, go.transform, map);
			return go;
		}

		internal static bool Serialized(FieldInfo f) {
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && !(t.Namespace ?? "").StartsWith("System"));
		}

		static IEnumerable<FieldInfo> Fields(Type type) {
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (Serialized(f)) yield return f;
				}
			}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) {
				Object r;
				return map.TryGetValue(o, out r) ? r : o;
			}
			Array a = v as Array;
			if (a != null) {
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			Type t = v.GetType();
			if (v is IList && t.IsGenericType) {
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (t.IsClass && t != typeof(string)) {
				object n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		// ---- placeholders ----
		internal static bool IsLibrary(Type t) {
			string ns = t.Namespace ?? "";
			return ns.StartsWith("UnityEngine") || ns.StartsWith("HutongGames") || t.IsDefined(typeof(StandIn), false);
		}

		// Each unset serialized field of an engine or UI-library type on a project component gets a blank
		// child object named after the field (or a blank asset); arrays, lists and [Serializable] classes get
		// empty ones, as Unity's serializer gives them.
		internal static void FillPlaceholders(Component c) {
			for (Type t = c.GetType(); !IsLibrary(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized(f)) continue;
					object v = f.GetValue(c);
					if (v != null && !(v is Object && (Object)v == null)) continue;
					Type ft = f.FieldType;
					if (ft.IsArray) {
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					} else if ((ft.IsGenericType || (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string))) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
						f.SetValue(c, Activator.CreateInstance(ft, true));
					} else if (IsLibrary(ft) && typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(TextAsset)) {
						if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) {
							GameObject child = new GameObject(f.Name);
							child.transform.parent = c.transform;
							f.SetValue(c, ft == typeof(GameObject) ? (object)child : ft == typeof(Transform) ? child.transform : child.AddComponent(ft));
						} else {
							Object blank = (Object)Activator.CreateInstance(ft, true);
							blank.name = f.Name;
							f.SetValue(c, blank);
						}
					}
				}
			}
		}

		// ---- messages ----
		static MethodInfo Method(Type type, string name) {
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) {
						m = mi;
						if (mi.GetParameters().Length == 0) break;
					}
				}
			}
			methods[key] = m;
			return m;
		}

		static void Run(Component c, string name) {
			object r = Call(c, name, null, false);
			if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, name);
		}

		internal static bool Has(Component c, string name) { return Method(c.GetType(), name) != null; }

		internal static object Call(Component c, string name, object value, bool rethrow) {
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try {
				return m.Invoke(m.IsStatic ? null : c, args);
			} catch (TargetInvocationException e) {
				if (rethrow) throw e.InnerException;
				Report(e.InnerException);
			} catch (ArgumentException e) {
				Report(e);
			}
			return null;
		}

		internal static void Report(Exception e) {
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options, bool broadcast) {
			bool received = false;
			foreach (Transform t in broadcast ? go.transform.Tree() : new[] { go.transform }) {
				if (!t.owner.activeInHierarchy) continue;
				foreach (Component c in t.owner.components.ToArray()) {
					if (!(c is MonoBehaviour) || c.destroyed || !Has(c, name)) continue;
					received = true;
					object r = Call(c, name, value, false);
					if (r is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, name);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
			Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Step(co, null);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method) {
			if ((object)owner == null) return;
			foreach (Coroutine co in coroutines) if (co.owner == owner && (method == null || co.method == method)) co.done = true;
		}

		static void StepCoroutines(Type phase) {
			foreach (Coroutine co in coroutines.ToArray()) if (!co.done) Step(co, phase);
			coroutines.RemoveAll(co => co.done);
		}

		static bool Ready(Coroutine co, Type phase) {
			object w = co.wait;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return w.GetType() == phase;
			if (phase != null) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return frame >= co.readyFrame;
		}

		static void Step(Coroutine co, Type phase) {
			if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
			if (!Ready(co, phase)) return;
			co.wait = null;
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Report(e);
				more = false;
			}
			if (!more) { co.done = true; return; }
			object w = co.routine.Current;
			co.readyFrame = frame + 1;
			if (w is IEnumerator) w = StartCoroutine(co.owner, (IEnumerator)w, null);
			if (w is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)w).seconds;
			co.wait = w;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time) {
			invokes.Add(new Pending { owner = owner, method = method, at = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method) {
			invokes.RemoveAll(p => p.owner == owner && (method == null || p.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method) {
			return invokes.Exists(p => p.owner == owner && p.method == method);
		}

		// ---- triggers and collisions ----
		// Colliders of one rigidbody form one body and do not meet each other.
		static void Physics() {
			List<Collider> all = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in scene) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col == null || !col.enabled || c.destroyed) continue;
					all.Add(col);
					boxes.Add(col.bounds);
					bodies.Add(col.attachedRigidbody);
				}
			}
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					// Only bounds boxes are compared, so a collider's real shape plays no part in
					// whether two meet, unlike in Unity's physics.
					if (a.gameObject == b.gameObject || ((object)bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) || !boxes[i].Intersects(boxes[j]) || !Meet(a.gameObject.layer, b.gameObject.layer)) continue;
					long key = Math.Min(a.GetInstanceID(), b.GetInstanceID()) * 1000000007L + Math.Max(a.GetInstanceID(), b.GetInstanceID());
					now.Add(key);
					Contact(a, b, contacts.Contains(key) ? "Stay" : "Enter", (object)bodies[i] != null || (object)bodies[j] != null);
				}
			}
			Dictionary<long, Collider> byId = new Dictionary<long, Collider>();
			foreach (Collider c in all) byId[c.GetInstanceID()] = c;
			foreach (long key in contacts) {
				Collider a, b;
				if (!now.Contains(key) && byId.TryGetValue(key / 1000000007L, out a) && byId.TryGetValue(key % 1000000007L, out b)) Contact(a, b, "Exit", a.attachedRigidbody != null || b.attachedRigidbody != null);
			}
			contacts.Clear();
			contacts.UnionWith(now);
		}

		// Unity's layer collision matrix, from the project's physics settings: "layer: the layers it meets";
		// a layer that is not listed meets every layer.
		static Dictionary<int, HashSet<int>> layerMatrix;
		static bool Meet(int a, int b) {
			if (layerMatrix == null) {
				layerMatrix = new Dictionary<int, HashSet<int>>();
				string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "LayerCollisionMatrix.txt");
				foreach (string raw in File.Exists(file) ? File.ReadAllLines(file) : new string[0]) {
					string[] row = raw.Split('#')[0].Split(':');
					if (row.Length < 2) continue;
					HashSet<int> meets = new HashSet<int>();
					foreach (string n in row[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) meets.Add(int.Parse(n));
					layerMatrix[int.Parse(row[0])] = meets;
				}
			}
			HashSet<int> m;
			return (!layerMatrix.TryGetValue(a, out m) || m.Contains(b)) && (!layerMatrix.TryGetValue(b, out m) || m.Contains(a));
		}

		// The message goes to the collider's object and, where that is another, to its rigidbody's object.
		static void Contact(Collider a, Collider b, string phase, bool hasBody) {
			bool trigger = a.isTrigger || b.isTrigger;
			// Triggers meet even when neither collider has a rigidbody, while Unity sends trigger
			// messages only when at least one of the two has one.
			if (!trigger && !hasBody) return;
			// The Collision passed here is blank, with no other collider and no contact points,
			// unlike Unity's.
			Notify(a, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)b : new Collision());
			Notify(b, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)a : new Collision());
		}

		static void Notify(Collider c, string message, object other) {
			Send(c.gameObject, message, other, SendMessageOptions.DontRequireReceiver, false);
			Rigidbody body = c.attachedRigidbody;
			if (body != null && body.gameObject != c.gameObject) Send(body.gameObject, message, other, SendMessageOptions.DontRequireReceiver, false);
		}
	}
}
