using UnityEngine;

public class BackButton : MonoBehaviour 
{
	private UISprite backgoundImage;
	private bool isVisible;

	public bool Visible {
		get {
			return this.isVisible;
		}
		set {
			// Unity's overloaded null check is false for a destroyed component, so this skips
			// toggling it.
			if (this != null) this.enabled = value;
			if (this.backgoundImage != null) this.backgoundImage.enabled = value;
			this.isVisible = value;
		}
	}

	// Use this for initialization
	public void Start () 
	{
		this.backgoundImage = GetComponentInChildren<UISprite>();
	}

	// Update is called once per frame
	void Update () 
	{
		// Android's hardware back key arrives as Escape. It navigates back only when no popup is
		// on top.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
		{
			if (Manager.PopupManager.NumOfPopupOnTop() == 0)
				// Default back button behavior on mobile
				Manager.SceneManager.OnClickBack();
		}
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	public virtual void OnClick() 
	{
		Manager.SceneManager.OnClickBack();
	}
} // end class
