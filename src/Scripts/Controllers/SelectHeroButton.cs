using UnityEngine;

/// <summary>
/// mutual exclusive summon frame selector. Mimics the way a radio button would behave
/// </summary>
public class SelectHeroButton : MonoBehaviour 
{
	/// <summary>
	/// The summon index.
	/// </summary>
	public int summonIndex;

	/// <summary>
	/// The user profile panel.
	/// </summary>
	public UserProfilePanel userProfilePanel;

	// summon frame glow
	[SerializeField] private UISprite glow;

	/// <summary>
	/// Gets or sets the glow image.
	/// </summary>
	/// <value>
	/// The glow image.
	/// </value>
	public UISprite GlowImage 
	{
		get { return this.glow; }
		set { this.glow = value; }
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	public void Start() 
	{

	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick() 
	{
		// Makes summonIndex the selected hero (0-based, so 0 means "Hero1"). This throws if
		// userProfilePanel is not assigned.
		userProfilePanel.SetupUserProfile(summonIndex);
	}
	
} // end class
