// Stand-in for Unity's Resources and TextAsset. Files under the output's Resources/ folder: a text file
// (.txt .xml .json .bytes) loads as a TextAsset; a .prefab view builds a GameObject asset, one line per
// object: `path/in/view: Component(field=value, ...), Component` (`GameObject(layer=8, active=false)` sets the object's own). A value is a number, a word, a
// "quoted string", a resource path (a TextAsset or another view), @path (an object of the same view,
// or its component of the field's type) or [a, b] (an array or list). Other assets (art, sound) are absent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public class TextAsset : Object {
		string content;
		internal TextAsset(string name, string text) { this.name = name; content = text; }
		public string text { get { return content; } }
	}

	public static class Resources {
		static readonly string[] textKinds = { ".txt", ".xml", ".json", ".bytes" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Clear() { loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type) {
			string root = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(root + ".prefab")) return Cached(path + ".prefab", () => View(root + ".prefab"));
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				foreach (string kind in textKinds) {
					string file = root + kind;
					if (File.Exists(file)) return Cached(path + kind, () => new TextAsset(Path.GetFileName(path), File.ReadAllText(file)));
				}
			}
			return null;
		}
		/// <summary>
		/// Nothing is unloaded here: the cached assets stay in the loaded dictionary and the
		/// returned operation is already done, whereas Unity unloads unreferenced assets in the
		/// background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		static Object Cached(string key, Func<Object> make) {
			Object o;
			if (!loaded.TryGetValue(key, out o) || o == null) loaded[key] = o = make();
			return o;
		}

		static GameObject View(string file) {
			bool building = Engine.BuildingAsset;
			Engine.BuildingAsset = true;
			Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
			List<KeyValuePair<object, string>> fields = new List<KeyValuePair<object, string>>();
			GameObject root = null;
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int colon = line.IndexOf(':');
				string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
				GameObject go;
				if (!objects.TryGetValue(path, out go)) {
					int slash = path.LastIndexOf('/');
					go = new GameObject(path.Substring(slash + 1));
					if (slash >= 0) go.transform.parent = objects[path.Substring(0, slash)].transform;
					objects[path] = go;
					if (root == null) root = go;
				}
				if (colon < 0) continue;
				foreach (string part in Split(line.Substring(colon + 1))) {
					int open = part.IndexOf('(');
					string typeName = (open < 0 ? part : part.Substring(0, open)).Trim();
					Type type = Engine.TypeNamed(typeName);
					if (type == null) throw new InvalidDataException(file + ": no component " + typeName);
					object target = type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)Engine.Attach(go, type);
					if (open >= 0) fields.Add(new KeyValuePair<object, string>(target, part.Substring(open + 1, part.LastIndexOf(')') - open - 1)));
				}
			}
			foreach (KeyValuePair<object, string> kv in fields) {
				foreach (string assignment in Split(kv.Value)) {
					int eq = assignment.IndexOf('=');
					Set(kv.Key, assignment.Substring(0, eq).Trim(), assignment.Substring(eq + 1).Trim(), objects);
				}
			}
			foreach (GameObject go in objects.Values) foreach (Component c in go.components.ToArray()) Engine.FillPlaceholders(c);
			Engine.BuildingAsset = building;
			return root;
		}

		// Splits on the commas that are not inside (), [] or quotes.
		static List<string> Split(string text) {
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			bool quoted = false;
			for (int i = 0; i <= text.Length; i++) {
				char ch = i < text.Length ? text[i] : ',';
				if (ch == '"') quoted = !quoted;
				else if (!quoted && (ch == '(' || ch == '[')) depth++;
				else if (!quoted && (ch == ')' || ch == ']')) depth--;
				else if (!quoted && depth == 0 && ch == ',') {
					string part = text.Substring(start, i - start).Trim();
					if (part.Length > 0) parts.Add(part);
					start = i + 1;
				}
			}
			return parts;
		}

		static void Set(object c, string name, string value, Dictionary<string, GameObject> objects) {
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = c.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, all | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(c, Convert(value, f.FieldType, objects)); return; }
				PropertyInfo p = t.GetProperty(name, all | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, objects)); return; }
			}
			throw new InvalidDataException(c.GetType().Name + " has no field " + name);
		}

		static object Convert(string value, Type type, Dictionary<string, GameObject> objects) {
			if (value.StartsWith("[")) {
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				List<string> items = Split(value.Substring(1, value.Length - 2));
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++) {
					object item = Convert(items[i], element, objects);
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			if (value.StartsWith("\"")) value = value.Substring(1, value.Length - 2);
			if (type == typeof(string)) return value;
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type.IsPrimitive) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (type == typeof(Vector3) || type == typeof(Vector2)) {
				float[] v = Array.ConvertAll(value.Split(' '), n => float.Parse(n, CultureInfo.InvariantCulture));
				return type == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : new Vector2(v[0], v[1]);
			}
			if (!typeof(Object).IsAssignableFrom(type)) throw new InvalidDataException("cannot read " + value + " as " + type.Name);
			GameObject go = null;
			if (value.StartsWith("@")) go = objects[value.Substring(1)];
			else if (typeof(TextAsset).IsAssignableFrom(type) || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return Load(value, type);
			else go = (GameObject)Load(value, typeof(GameObject));
			if (go == null || type == typeof(GameObject)) return go;
			return type == typeof(Transform) ? go.transform : go.GetComponent(type);
		}
	}
}
