/*
 * Offers a revive choice. SetupPopUp fills the title, message, button labels, coin and potion
 * counts and a centred row of picked item icons from a Definition. Show and Hide play a bouncing
 * scale tween whose end callbacks report to the popup manager. Until the base FinishShow runs,
 * isReady is false, and the popup destroys itself after hiding.
 */
using UnityEngine;

public class RevivePopup : PopupController
{
	[SerializeField]private UISprite screenPlane;
	[SerializeField]private UILabel title;
	[SerializeField]private UILabel message;
	[SerializeField]private UILabel coinNum;
	[SerializeField]private UILabel gemNum;
	[SerializeField]private UILabel okButtonLabel;
	[SerializeField]private UILabel cancelButtonLabel;
    [SerializeField]private UIImageButton okButton;
    [SerializeField]private UIImageButton cancelButton;
	[SerializeField]private Transform itemPanel;
	[SerializeField]private UISprite iconPrefab;
	[SerializeField]private TweenScaleWithBounce animationObject;

	private Definition def;
	private Configuration config;
	private int iconScale = 56;
	
	public override PopupType GetPopupType()
	{
		return PopupType.Revive;
	}

	public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;
		
		if(pDef.AttributeMap["Title"] != null)
		{
			title.text = pDef.GetAttributeValue("Title");
		}

		if(pDef.AttributeMap["Message"] != null)
		{
			message.text = pDef.GetAttributeValue("Message");
		}

		// An OK label alone leaves the cancel button visible, but with its target disabled and a
		// blank label. A CancelButtonLabel, checked next, enables it again, so the order of these
		// checks matters.
		if(pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
		{
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			cancelButton.target.enabled = false;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = " ";
		}

		if(pDef.AttributeMap["CancelButtonLabel"] != null)
		{
			cancelButton.target.enabled = true;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
		}

		if (pDef.AttributeMap["PickedCoinNum"] != null)
		{
			coinNum.text = " x " + pDef.GetAttributeValue("PickedCoinNum");
		}

        if (pDef.AttributeMap["revivePotionQty"] != null)
		{
            gemNum.text = " x " + pDef.GetAttributeValue("revivePotionQty");
		}
		
		if (pDef.AttributeMap["PickedItemIcons"] != null)
		{
			string[] itemIconStringGroup = pDef.GetAttributeValue("PickedItemIcons").Split(',');
			// Icons sit iconScale + 8 = 64 apart and are centred on 0. With three icons, iconStart
			// is -32 * 2 = -64, giving x = -64, 0 and 64.
			int iconStart = (iconScale + 8) / 2 * (itemIconStringGroup.Length - 1) * -1;
			for (int i = 0; i < itemIconStringGroup.Length; i++)
			{
				UISprite iconObject = (UISprite)Instantiate(iconPrefab);
				iconObject.spriteName = itemIconStringGroup[i];
				iconObject.MakePixelPerfect();
				
				// resize
				Transform iconTransform = iconObject.transform;
				iconTransform.parent = itemPanel;
				// Width becomes 56 and height scales by the same factor, keeping the proportions
				// that MakePixelPerfect gave, so 112x40 becomes 56x20.
				iconTransform.localScale = new Vector3(iconScale, iconTransform.localScale.y * (iconScale / iconTransform.localScale.x), 1);
				iconTransform.localPosition = new Vector3(iconStart, 0, 1);
				iconStart += iconScale + 8;
			}
		}

		isReady = true;
	}
	
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;
		
		isShowing = true;
		// Presses are ignored from here until the base FinishShow sets isReady after the tween.
		isReady = false;
			
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnShowAnimationEnd();	
		}
	}
	
	public override void Hide()
	{
		// The dim plane switches off before the reverse tween plays.
		screenPlane.enabled = false;		
		isReady = false;
				
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow()
	{
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	public override void FinishHide()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		// Destroyed after hiding, so each revive needs a new instance.
		Destroy(gameObject);
	}
	
}
