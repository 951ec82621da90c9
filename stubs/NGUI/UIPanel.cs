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
	public Vector2 padding;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update() { if (repositionNow) Reposition(); }

	/// <summary>
	/// Unlike NGUI's UITable, which sorts only when asked and measures widget bounds, this stub
	/// always sorts active children by name and sizes each one by its widgets' x scale.
	/// </summary>
	public void Reposition() {
		repositionNow = false;
		List<Transform> children = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) children.Add(t);
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		float x = 0f;
		foreach (Transform t in children) {
			float width = 0f;
			foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>()) width = Mathf.Max(width, w.transform.localScale.x);
			t.localPosition = new Vector3(x + padding.x, -padding.y, t.localPosition.z);
			x += width + padding.x * 2f;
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

/// <summary>
/// This stub has an empty body; NGUI's SpringPanel springs a panel toward a target position.
/// </summary>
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
