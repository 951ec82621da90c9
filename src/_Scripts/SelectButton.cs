/*
 * An icon button for one definition. SetupButton uses the icon for every state, and LockButton
 * greys it with lockColor and blocks presses. A click on an unlocked button calls pressHandler.
 */
using UnityEngine;

public class SelectButton : MonoBehaviour
{
	public delegate void PressHandler(SelectButton selectButton);
	public PressHandler pressHandler;

	[SerializeField] private UIImageButton button;
	[SerializeField] private UILabel[] labels;

	public Color lockColor = new Color(0.5f,0.5f,0.5f,1);
	/// <summary>
	/// The owning panel sets this when the definition goes into a slot, and Refresh locks the
	/// button on it.
	/// </summary>
	public bool inSlot;

	private bool isLocked;
	private Definition def;

	public Definition Def
	{
		get { return def; }
	}

	public UILabel[] Labels
	{
		get { return labels; }
	}

	public void SetupButton(Definition def)
	{
		this.def = def;
		button.normalSprite = def.GetAttributeValue("icon");
		button.hoverSprite = button.normalSprite;
		button.pressedSprite = button.normalSprite;
		button.target.spriteName = button.normalSprite;
		button.target.MakePixelPerfect();
	}

	public void LockButton(bool isLock)
	{
		isLocked = isLock;
		button.target.color = isLocked ? lockColor : Color.white;
	}

	void OnClick()
	{
		if (!isLocked && pressHandler != null)
		{
			pressHandler(this);
		}
	}
}
