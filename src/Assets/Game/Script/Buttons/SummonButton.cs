/*
 * One summon slot: SetupButton fills it from a unit definition, OnClick asks summonControl to
 * summon at summonIndex with coolDownTimerIndex, and FixedUpdate prints the seconds left while the
 * filled button cools down. LockButton hides the whole slot; EmptyButton keeps it shown but with
 * no icon and no presses.
 */
using UnityEngine;
using HutongGames.PlayMaker.Actions;

public class SummonButton : MonoBehaviour
{
	public delegate void SummonHandler(GameObject summoned);

	[SerializeField] protected UIFilledImageButton filledButton;
	[SerializeField] protected UISprite glowBG;
	[SerializeField] protected UILabel mpLabel;
	[SerializeField] protected UISprite debuffIcon;
	[SerializeField] protected TweenAlpha debuffTweenAlpha;

	public SummonControl summonControl;
	public SummonHandler summonHandler;
	/// <summary>
	/// -1 until set; it is passed as is to PressedSummonButton.
	/// </summary>
	public int summonIndex = -1;
	public int coolDownTimerIndex;
	public float coolDownTime;

	protected string buttonOnImageName;
	protected string buttonOffImageName;
	bool disabled;

	public UIFilledImageButton FilledButton
	{
		get{return filledButton;}
	}

	public int SummonIndex
	{
		get{return summonIndex;}
	}

	public bool Disabled
	{
		get{return disabled;}
	}

	// the scene wires filledButton; AutoHeroSummonButton extends Awake
	public virtual void Awake()
	{
	}

	public virtual void LockButton()
	{
		HideIcon();
		PlayReadyEffect(false);
		this.gameObject.active = false;
	}

	public void EmptyButton()
	{
		HideIcon();
		PlayReadyEffect(false);
		filledButton.allowPress = false;
	}

	public void HideIcon()
	{
		filledButton.target.enabled = false;
		filledButton.fillTarget.enabled = false;
		if(mpLabel != null)
		{
			mpLabel.enabled = false;
		}
	}

	public virtual void SetupButton(Definition unitDef)
	{
		if(mpLabel != null && unitDef.AttributeMap["requireMP"] != null)
		{
			mpLabel.text = unitDef.GetAttributeValue("requireMP");
			mpLabel.enabled = true;
		}
		// The definition must hold coolDownTime as a number, or the parse throws.
		coolDownTime = float.Parse(unitDef.GetAttributeValue("coolDownTime"));
		buttonOnImageName = unitDef.GetAttributeValue("icon");
		buttonOffImageName = unitDef.GetAttributeValue("icon");
		filledButton.SetIcon(buttonOnImageName);
		filledButton.target.enabled = true;
		filledButton.fillTarget.enabled = true;
		filledButton.enabled = true;
	}

	// shows the seconds left of the cool down
	public virtual void FixedUpdate()
	{
		if(filledButton.filling)
		{
			// Rounded up: 1.2 s left shows "2", and 0.3 s shows "1".
			filledButton.Label.text = Mathf.CeilToInt(filledButton.RemainTime).ToString();
		}
		else if(filledButton.Label.text.Length > 0)
		{
			// Cleared once when the cool down ends; the length check spares later frames the
			// assignment.
			filledButton.Label.text = string.Empty;
		}
	}

	public virtual void OnClick()
	{
		if(enabled && !disabled && summonControl != null)
		{
			GameObject summoned = summonControl.PressedSummonButton(summonIndex, coolDownTimerIndex);
			// A null result means nothing was summoned, so the glow stays and the handler is not
			// told.
			if(summoned != null)
			{
				PlayReadyEffect(false);
				if(summonHandler != null)
				{
					summonHandler(summoned);
				}
			}
		}
	}

	public virtual void DisableButton(bool disable)
	{
		disabled = disable;
		filledButton.allowPress = !disable;
		// Besides blocking presses, the target switches to the disabled or the normal sprite.
		filledButton.target.spriteName = disable ? filledButton.disabledSprite : filledButton.normalSprite;
	}

	public void PlayReadyEffect(bool play)
	{
		glowBG.enabled = play;
	}

	public void PlayDebuffEffect(bool trigger)
	{
		debuffIcon.enabled = trigger;
		// Reset first so each trigger restarts the fade from its start.
		debuffTweenAlpha.Reset();
		debuffTweenAlpha.enabled = trigger;
	}
}
