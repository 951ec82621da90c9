using UnityEngine;

/// <summary>
/// The controller determines  the appearance of a tab. Make and attatch
/// anyone that overrides the controller and inplement your owner flavors
/// of UI separation.
/// </summary>
public class UITabController : MonoBehaviour {
	
	[SerializeField]
	private UISprite tabIcon;
	[SerializeField]
	private UILabel tabLabel;

	public virtual void ShowPanel(bool show)
	{
		ShowPanel(show,true);
	}
	/// <summary>
	/// The active tab is drawn at full colour, and inactive tabs at half brightness with alpha kept
	/// at 1. Playing needs TabPress and TabRelease clips on this object's Animation.
	/// </summary>
	public virtual void ShowPanel(bool show, bool playAnimation)
	{
		if(tabIcon != null)
		{
			if(show)
			{
				tabIcon.color = new Color(1f,1f,1f,1f);
			}
			else {
				tabIcon.color = new Color(.5f,.5f,.5f,1f);
			}
		}
		if(tabLabel != null)
		{
			if(show)
			{
				tabLabel.color = new Color(1f,1f,1f,1f);
			}
			else {
				tabLabel.color = new Color(.5f,.5f,.5f,1f);
			}
		}
		if(playAnimation)
		{
			if(show)
			{
				animation.Play("TabPress");
			}
			else
			{
				animation.Play("TabRelease");
			}
		}

	}
	
}
