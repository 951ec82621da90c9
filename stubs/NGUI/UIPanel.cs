// Stand-in for NGUI's panels and layout: UIPanel, UITable (lays its children out), UIDraggablePanel,
// UIDragPanelContents, SpringPanel, and the NGUITools helpers.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class UIPanel : MonoBehaviour {
	public Vector4 clipRange;
}

[StandIn]
public class UITable : MonoBehaviour {
	public int columns;
	public Vector2 padding;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update() { if (repositionNow) Reposition(); }

	public void Reposition() {
		repositionNow = false;
		List<Transform> children = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) children.Add(t);
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in children) {
			Vector2 size = Vector2.zero;
			foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>()) {
				size.x = Mathf.Max(size.x, w.transform.localScale.x);
				size.y = Mathf.Max(size.y, w.transform.localScale.y);
			}
			t.localPosition = new Vector3(x + padding.x, -y - padding.y, t.localPosition.z);
			x += size.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, size.y + padding.y * 2f);
			if (columns > 0 && ++col >= columns) {
				col = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

[StandIn]
public class UIDraggablePanel : MonoBehaviour {
	Vector3 mStart;

	void Awake() { mStart = transform.localPosition; }

	public void MoveRelative(Vector3 relative) {
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipRange = new Vector4(panel.clipRange.x - relative.x, panel.clipRange.y - relative.y, panel.clipRange.z, panel.clipRange.w);
	}

	public void ResetPosition() { MoveRelative(mStart - transform.localPosition); }
}

[StandIn]
public class UIDragPanelContents : MonoBehaviour {
	public UIDraggablePanel draggablePanel;
}

[StandIn]
public class SpringPanel : MonoBehaviour { }

public static class NGUITools {
	public static T FindInParents<T>(GameObject go) where T : Component {
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static string GetHierarchy(GameObject obj) {
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}
}
