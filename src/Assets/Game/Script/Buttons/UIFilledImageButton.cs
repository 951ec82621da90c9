/*
 * A button that runs a cool down: TriggerButton empties its fill and blocks presses, and Update
 * refills it over FillDuration and allows presses again at the end. Buttons under the same parent
 * share one cool-down list, so a trigger or duration set through one reaches them all.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/UI/Filled Image Button")]
public class UIFilledImageButton : UIEnhancedImageButton
{
	public UIFilledSprite fillTarget;
	public bool filling;

	float fillDuration;
	float fillTime;
	List<UIFilledImageButton> coolDownGroup;

	// a button that does not allow presses takes no taps, as NGUI stops a disabled button's clicks
	public bool allowPress
	{
		get{return collider.enabled;}
		set{collider.enabled = value;}
	}

	public bool AllowPress
	{
		get{return allowPress;}
		set{allowPress=value;}
	}

	public float FillDuration
	{
		get{return fillDuration;}
		set{fillDuration=value;}
	}

	public float RemainTime
	{
		// e.g. fillDuration 5 and fillTime 3.2 give 1.8; when not filling it is 0.
		get{return filling ? Mathf.Max(0f, fillDuration - fillTime) : 0f;}
	}

	public UILabel Label
	{
		get{return lable;}
	}

	// the filled buttons beside this one share its cool down
	List<UIFilledImageButton> CoolDownGroup
	{
		get
		{
			if(coolDownGroup == null)
			{
				// Built on first use from the buttons under the parent, this one included, and the
				// one list is given to each, so RemoveButtonInCoolDownGroup through any of them
				// changes it for all.
				coolDownGroup = new List<UIFilledImageButton>(transform.parent.GetComponentsInChildren<UIFilledImageButton>());
				foreach(UIFilledImageButton button in coolDownGroup)
				{
					button.coolDownGroup = coolDownGroup;
				}
			}
			return coolDownGroup;
		}
	}

	// the button shows the icon in every state
	public void SetIcon(string iconName)
	{
		normalSprite = iconName;
		hoverSprite = iconName;
		pressedSprite = iconName;
		disabledSprite = iconName;
		fillTarget.spriteName = iconName;
		target.spriteName = iconName;
		target.MakePixelPerfect();
	}

	public void TriggerButton(bool trigger)
	{
		filling = trigger;
		fillTime = 0f;
		if(trigger)
		{
			// Ending a trigger does not re-enable presses; only a finished fill or setting
			// allowPress does.
			allowPress = false;
		}
		fillTarget.fillAmount = trigger ? 0f : 1f;
	}

	public void TriggerGroupButton(bool trigger)
	{
		foreach(UIFilledImageButton button in CoolDownGroup)
		{
			button.TriggerButton(trigger);
		}
	}

	public void SetGroupFillDuration(float duration)
	{
		foreach(UIFilledImageButton button in CoolDownGroup)
		{
			button.FillDuration = duration;
		}
	}

	public void RemoveButtonInCoolDownGroup(UIFilledImageButton button)
	{
		CoolDownGroup.Remove(button);
	}

	void Update()
	{
		if(filling)
		{
			fillTime += Time.deltaTime;
			// fillDuration 4 after 1 s gives 0.25; a zero duration shows full and ends on the
			// first frame.
			fillTarget.fillAmount = fillDuration > 0f ? fillTime / fillDuration : 1f;
			if(fillTime >= fillDuration)
			{
				filling = false;
				allowPress = true;
			}
		}
	}

	void OnPress(bool pressed)
	{
		if(target != null && enabled && allowPress)
		{
			target.spriteName = pressed ? pressedSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
}
