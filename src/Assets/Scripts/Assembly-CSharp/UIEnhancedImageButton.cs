/*
 * Swaps a UISprite's sprite name to show the button's normal, hover, pressed or disabled state,
 * and calls MakePixelPerfect after each swap. Without an assigned target, Start uses the first
 * UISprite in the children.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Enhanced Image Button")]
[ExecuteInEditMode]
public class UIEnhancedImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public UILabel lable;

	// Use this for initialization
	void Start () 
	{
		if(target == null)
			target = GetComponentInChildren<UISprite>();
	}
	
	void OnHover (bool isOver)
	{
		if(target != null && enabled)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
	
	void OnPress (bool pressed)
	{
		if(target != null && enabled)
		{
			target.spriteName = pressed ? pressedSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
	
	void OnDisable ()
	{
		if(target != null)
		{
			target.spriteName = disabledSprite;
			target.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Unity calls OnEnable before Start. So when target is found only by Start, the first OnEnable
	/// does nothing and the sprite keeps its authored name.
	/// </summary>
	void OnEnable ()
	{
		if(target != null)
		{
			target.spriteName = normalSprite;
			target.MakePixelPerfect();
		}
	}
}
