using UnityEngine;

/// <summary>
/// UI Tabbed panel.Only supports Button on it.Once a button is clicked,
/// its Panel will be showed and the rest panels shows in opposite.
/// it requires UITabHost, UITab & UITabController.UITab must be attached
/// on the button component.and should be staged in a Panel.
/// Usage:
/// 1,Attach UITabController and UITab on your button
/// </summary>
[ExecuteInEditMode]
public class UITab : MonoBehaviour {

	#region field members

	[SerializeField]
	private UITabHost tabHost;
	[SerializeField]
	private UIPanel panel;
	[SerializeField]
	private UITabController tabController;

	private UIButton uiButton;

	#endregion

	#region properity

	public UIPanel Panel
	{
		get{return panel;}
	}
	public UITabController TabController
	{
		get{return tabController;}
		set{tabController = value;}
	}
	#endregion

	#region unity methods
	void Awake(){
		uiButton = GetComponent<UIButton>();
		
	}
	/// <summary>
	/// Clicks are ignored unless both the host and the panel are assigned.
	/// </summary>
	void OnClick(){
		if(tabHost != null && panel != null)
			tabHost.Click(this);
	}
	#endregion

	#region method members

	/// <summary>
	/// Needs tabController and a UIButton on this object. The button is disabled while its panel
	/// shows, so the active tab cannot be clicked again.
	/// </summary>
	public void ShowPanel(bool show, bool playAnimation)
	{
		panel.enabled = show;

		tabController.ShowPanel(show, playAnimation);

		uiButton.isEnabled = !show;
	}

	/// <summary>
	/// Plays the animation, because the one-argument ShowPanel passes true.
	/// </summary>
	public void RefreshTab()
	{
		tabController.ShowPanel(true);
	}
	public void RefreshTab(bool animate)
	{
		tabController.ShowPanel(true, animate);
			
	}
	#endregion
}
