/*
 * Groups child UIPanels and colliders so they can be switched as one unit, and registers itself
 * with Manager.PanelManager under its GameObject name.
 */
using UnityEngine;

public class UIPanelGroup : MonoBehaviour {
	bool visible = false;
	Collider[] mColliders;

	public void Awake(){
		Manager.PanelManager.AddPanel(gameObject.name, this);
		// Cached once. EnablePanel and DisablePanel touch only colliders that existed here at
		// Awake, while Show and Hide query the children again on each call.
		mColliders = gameObject.GetComponentsInChildren<Collider>();
	}

	public bool Visible{
		get{
			return visible;
		}
	}

	public void EnablePanel(){
		foreach(Collider col in mColliders)
		{
			col.enabled = true;
		}
	}
	public void DisablePanel(){
		foreach(Collider col in mColliders)
		{
			Debug.Log(NGUITools.GetHierarchy(col.gameObject));
			col.enabled = false;
			
		}
	}
	public void Hide(){
		visible = false;
		VisiblePanel();
	}

	public void Show(){
		visible = true;
		VisiblePanel();
	}

	/// <summary>
	/// Visible starts false and only Show or Hide change it, so it does not reflect panels that are
	/// enabled in the scene before either is called.
	/// </summary>
	void VisiblePanel() {
		UIPanel[] panels = GetComponentsInChildren<UIPanel>();
		for(int i = 0; i < panels.Length; i++){
			panels[i].enabled = visible;
		}
		
		Collider[] cols = GetComponentsInChildren<Collider>();
		for(int i = 0; i < cols.Length; i++){
			cols[i].enabled = visible;
		}
	}
}
