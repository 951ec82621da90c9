/*
 * Summon button variant whose icon comes from a definition's "assiIcon" attribute and is used for
 * every sprite state, so the button looks the same whether normal, hovered, pressed or disabled.
 * Pressing is switched off at Awake and again after each successful summon. CoolDownButton, using
 * the length set through CoolDownTimerLimit, starts the fill animation and the countdown that
 * FixedUpdate decrements. LockButton hides the icon, deactivates the object and switches off its
 * background, glow, stick sprites and color tween.
 */
using UnityEngine;


public class AutoHeroSummonButton : SummonButton
{
	[SerializeField] UISprite bg;
	[SerializeField] UISprite[] stickImage;

	float coolDownTimerLimit;
	float coolDownTimer;
	TweenColor tweenBGColor;

	public readonly Color[] HERO_ICON_COLOR = new Color[]
    {
        new Color(225/255f, 026/255f, 000/255f),    //hero1
        new Color(205/255f, 116/255f, 025/255f),    //hero2
        new Color(000/255f, 168/255f, 189/255f)     //hero3
    };
	
    Color[] HERO_ICON_TO_COLOR = new Color[]
    {
        new Color(255/255f, 029/255f, 000/255f),    //hero1
        new Color(255/255f, 137/255f, 017/255f),    //hero2
        new Color(000/255f, 149/255f, 251/255f)     //hero3
    };
	
	public TweenColor TweenBGColor
	{
		get{return tweenBGColor;}
		set{tweenBGColor=value;}
	}
	
	public float CoolDownTimerLimit
	{
		get{return coolDownTimerLimit;}
		set{coolDownTimerLimit=value;}
	}

	/// <summary>
	/// Runs the base setup first, then blocks pressing from the start.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		filledButton.allowPress = false; // disable button
	}
	
	public override void LockButton()
	{
		HideIcon();
		this.gameObject.active = false;
		if(tweenBGColor != null)
		{
			tweenBGColor.enabled = false;
		}

		for (int i=0; i<stickImage.Length; i++) {
			stickImage[i].enabled = false;	
		}
		bg.enabled = false;
		glowBG.enabled = false;
	}
	
	/// <summary>
	/// The MP label is written only when the definition has a "requireMP" entry. Every sprite slot,
	/// including the fill and target sprites, gets the same "assiIcon" name, and MakePixelPerfect
	/// then resizes the target to that sprite's native size.
	/// </summary>
	public override void SetupButton(Definition unitDef)
	{
		if(mpLabel != null && unitDef.AttributeMap["requireMP"] != null)
		{
			mpLabel.text = unitDef.GetAttributeValue("requireMP");
		}
        buttonOnImageName = unitDef.GetAttributeValue("assiIcon");
        buttonOffImageName = unitDef.GetAttributeValue("assiIcon");
        filledButton.normalSprite = buttonOnImageName;
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.fillTarget.spriteName = filledButton.normalSprite;

        filledButton.target.spriteName = filledButton.normalSprite;
		filledButton.target.MakePixelPerfect();

        int index = int.Parse(unitDef.Key.Substring(2));		
	}
	
	/// <summary>
	/// Counts coolDownTimer down while it is positive; CoolDownButton starts it at
	/// coolDownTimerLimit. Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
	/// </summary>
	public override void FixedUpdate()
	{
		if(coolDownTimer > 0)
		{
			coolDownTimer -= Time.deltaTime;
			if(coolDownTimer<=0){
            }
		}
	}
	
	/// <summary>
	/// Asks the summon controller to summon at summonIndex. Only when a unit comes back is pressing
	/// disabled, TriggerButton(false) called and the ready effect stopped, so a failed summon
	/// leaves the button's state unchanged.
	/// </summary>
	public override void OnClick ()
	{
		if(enabled && summonControl != null)
		{
			GameObject summoned = summonControl.PressedSummonButton (summonIndex, coolDownTimerIndex);
			if(summoned!=null)
			{
				filledButton.allowPress = false; // disable button
                filledButton.TriggerButton(false);
				PlayReadyEffect(false);
			}
		}
	}
	
	/// <summary>
	/// The sender parameter lets this serve as an event handler and is ignored. The fill duration
	/// is set to the countdown length, so the visual fill and coolDownTimer run for the same time.
	/// </summary>
	public void CoolDownButton(object sender)
	{
		coolDownTimer = coolDownTimerLimit;
        filledButton.FillDuration = coolDownTimer;
        filledButton.TriggerButton(true);
    }
	
	public override void DisableButton(bool disable)
	{
		base.DisableButton(disable);
	}
}
