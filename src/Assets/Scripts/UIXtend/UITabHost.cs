/*
 * Keeps one UITab active among its tabs. Start shows defaultTab with its animation and makes it
 * UICamera's selected object. Click, called from UITab.OnClick, hides the previous tab and shows
 * the clicked one. UITab.ShowPanel also turns the tab's UIButton off while shown. After each
 * switch, an optional UIDragPanelContents is pointed at the active panel's UIDraggablePanel and
 * reset, so dragging scrolls the visible tab.
 */
using UnityEngine;

[ExecuteInEditMode][RequireComponent(typeof(UIPanel))]
public class UITabHost : MonoBehaviour {

	#region field members

	private UITab currentTab;
	//hack to force reset dragpanel when tab mode was used.
	[SerializeField]
	private UIDragPanelContents currentDraggablePanel;

	[SerializeField]
	private UITab defaultTab;

	#endregion
	#region properities
	/// <summary>
	/// Until a tab is set, reading CurrentTab falls back to defaultTab and stores it.
	/// </summary>
	public UITab CurrentTab{
		get{
			if(currentTab == null)
				currentTab = defaultTab;
			return currentTab;
		}
		set{currentTab = value;}
	}
	#endregion

	#region unity methods
	void Start () {

		if(defaultTab != null)
		{
			currentTab = defaultTab;
			currentTab.ShowPanel(true,true);
			UICamera.selectedObject = currentTab.gameObject;
		}
		if (currentDraggablePanel != null)
		{
			currentDraggablePanel.draggablePanel = currentTab.Panel.GetComponent<UIDraggablePanel>();
			currentDraggablePanel.draggablePanel.ResetPosition();
		}

	}

	#endregion
	#region event methods
	public void Click (UITab tab) {
		// Clicking the tab that is already active skips the hide and show, but the drag panel
		// below is still reset.
		if(tab != currentTab)
		{
			if(currentTab != null)
			{
				currentTab.ShowPanel(false,true);
			}

			currentTab = tab;
			currentTab.ShowPanel(true,true);
		}
				
		if (currentDraggablePanel != null)
		{
			currentDraggablePanel.draggablePanel = currentTab.Panel.GetComponent<UIDraggablePanel>();
			currentDraggablePanel.draggablePanel.ResetPosition();
		}
		
	}
	#endregion
	#region method members
	/// <summary>
	/// Shows the current tab again without the press animation. It does nothing before any tab has
	/// been set.
	/// </summary>
	public void RefreshCurrentTab()
	{
		if(currentTab !=null)
			currentTab.ShowPanel(true,false);
	}

	#endregion
}
