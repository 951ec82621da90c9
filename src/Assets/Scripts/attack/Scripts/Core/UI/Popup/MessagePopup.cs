/*
 * Builds a configurable message dialog from a Definition whose AttributeMap is looked up by string
 * key, each key optional. Missing keys leave the prefab's own value, a key present only in part of
 * the code is ignored, and "x,y" strings are used for positions and scales. Show and Hide play the
 * same scale tween forward or in reverse, and the tween calls back by method name when it ends.
 * FinishHide destroys the game object, so each instance is set up and shown once. The button press
 * overrides drop presses on buttons whose game object has been deactivated during setup.
 */
using UnityEngine;
using System;

public class MessagePopup : PopupController
{

	//===========instance UI==================
	[SerializeField]
	UISprite screenPlane;
	[SerializeField]
	UISprite icon;
	[SerializeField]
	UILabel title;
	[SerializeField]
	UILabel message;
	[SerializeField]
	UISprite image;
	[SerializeField]
	UISprite imageBG;
	[SerializeField]
	UILabel imageText;
	[SerializeField]
	UISprite banner;
	[SerializeField]
	UILabel bannerText;
	[SerializeField]
	UILabel okButtonLabel;
	[SerializeField]
	UILabel cancelButtonLabel;
	[SerializeField]
	UIImageButton okButton;
	[SerializeField]
	UIImageButton cancelButton;
	[SerializeField]
	UIImageButton closeButton;
	/// <summary>
	/// Optional: when unassigned, Show and Hide skip the tween and call their end handlers
	/// directly.
	/// </summary>
	[SerializeField]
	TweenScaleWithBounce animationObject;
	//===============================

	//===========customizable instance property==================
	[SerializeField]
	PopupType popupType = PopupType.Massage;
	//===============================


	//=============PRIVATE PROPERTY=================
	Definition def;
	Configuration config;
	//=============PRIVATE===========================

	#region instance Method
	public override PopupType GetPopupType ()
	{
		// Comes from the serialized field, so a prefab can report a type other than its Massage
		// default.
		return popupType;
	}

	/// <summary>
	/// Reads each key only when its sub-widget is assigned and the map holds it, in a fixed order
	/// where later blocks can override earlier ones, chiefly the button layout. A malformed number,
	/// bool or pivot makes the Parse call throw, which ends setup before isReady is set.
	/// </summary>
	public override void SetupPopUp (PopupController.PopupHandler pHandler, Definition pDef)
	{
		base.responseHandler = pHandler;

		def = pDef;
		// A value such as "120,-40" splits into two parts and gives (120, -40, -1); any other part
		// count is silently skipped.
		if (pDef.AttributeMap["PopupPosition"] != null) {
			string[] pos = pDef.GetAttributeValue("PopupPosition").Split(',');
			if(pos.Length == 2)
			{
				animationObject.transform.localPosition = new Vector3(float.Parse(pos[0]),
				                                              float.Parse(pos[1]),
				                                              -1);
			}
		}
		
		if (icon != null) {
			if (pDef.AttributeMap["PopupIcon"] != null) {
				icon.spriteName = pDef.GetAttributeValue("PopupIcon");
				icon.MakePixelPerfect();
			}
			else
			{
				// The icon is hidden only by the missing key; its position key is still applied to
				// the hidden sprite.
				icon.enabled = false;
			}
			
			if (pDef.AttributeMap["PopupIconPosition"] != null) {
				string[] pos = pDef.GetAttributeValue("PopupIconPosition").Split(',');
				if(pos.Length == 2)
				{
					icon.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]),
					                                              -1);
				}
			}
		}
		
		
		if (title) {
			if (pDef.AttributeMap["Title"] != null) {
				title.text = pDef.GetAttributeValue ("Title");
			}
			if (pDef.AttributeMap["TitlePosition"] != null) {
				string[] pos = pDef.GetAttributeValue("TitlePosition").Split(',');
				if(pos.Length == 2)
				{
					title.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]),
					                                              -3);
				}
			}
			if (pDef.AttributeMap["TitleVisible"] != null) {
				bool visible = bool.Parse(((string)pDef.AttributeMap["TitleVisible"]));
				if(!visible)
				{
					// The title's parent is deactivated rather than the label, so any frame
					// grouped with it disappears too.
					title.transform.parent.gameObject.SetActiveRecursively(false);
				}
			}
		}
		
		if (message) {
			if (pDef.AttributeMap["Message"] != null) {
				message.text = pDef.GetAttributeValue("Message");
			}
			if (pDef.AttributeMap["MessagePosition"] != null) {
				string[] pos = pDef.GetAttributeValue("MessagePosition").Split(',');
				if(pos.Length == 2)
				{
					message.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]),
					                                              -3);
				}
			}	
			if (pDef.AttributeMap["MessageScale"] != null) {
				string[] scale = pDef.GetAttributeValue("MessageScale").Split(',');
				if(scale.Length == 2)
				{
					message.transform.localScale = new Vector3(float.Parse(scale[0]),
					                                              float.Parse(scale[1]),
					                                              1);
				}
			}
			if (pDef.AttributeMap["MessageLineWidth"] != null) {
				int maxWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
				message.lineWidth = maxWidth;
			}
			if (pDef.AttributeMap["MessagePivot"] != null) {
				// ignoreCase is true, so "topleft" and "TopLeft" both resolve to the same pivot.
				UIWidget.Pivot pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot),pDef.GetAttributeValue("MessagePivot"),true);
				message.pivot = pivot;
			}
		}
		
		
		if (image != null) {
			if (pDef.AttributeMap["Image"] != null) {
				image.spriteName = pDef.GetAttributeValue("Image");
				image.MakePixelPerfect();
				image.enabled = true;
				// The background is shown only together with an image sprite; an ImageText alone
				// does not enable it.
				if(imageBG)
				{
					imageBG.enabled = true;
				}
			}
			if (pDef.AttributeMap["ImageScale"] != null) {
				string[] scale = pDef.GetAttributeValue("ImageScale").Split(',');
				if(scale.Length == 2)
				{
					image.transform.localScale = new Vector3(float.Parse(scale[0]),
					                                              float.Parse(scale[1]),
					                                              1);
				}
			}
			if (pDef.AttributeMap["ImagePosition"] != null) {
				string[] pos = pDef.GetAttributeValue("ImagePosition").Split(',');
				if(pos.Length == 2)
				{
					image.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]),
					                                              -3);
					// The background copies the image position but sits at z -2, just behind the
					// image at -3.
					if(imageBG)
					{
						imageBG.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]),
					                                              -2);
					}

				}
			}
			// Evaluated after ImagePosition, so an explicit background position replaces the one
			// copied from the image.
			if (pDef.AttributeMap["ImageBGPosition"] != null) {
				string[] pos = pDef.GetAttributeValue("ImageBGPosition").Split(',');
				if(pos.Length == 2)
				{
					imageBG.transform.localPosition = new Vector3(float.Parse(pos[0]),
				                                              float.Parse(pos[1]),
				                                              -2);
				}
			}
			
			if (pDef.AttributeMap["ImageText"] != null) {
				imageText.text =  pDef.GetAttributeValue("ImageText");
				imageText.enabled = true;
			}
			if (pDef.AttributeMap["ImageTextPosition"] != null) {
				string[] pos = pDef.GetAttributeValue("ImageTextPosition").Split(',');
				if(pos.Length == 2)
				{
					imageText.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]),
					                                              -3);
				}
			}
		}
		
		if (banner != null) {
			// Needs a "true" value to show; an absent key or "false" turns off both the banner
			// sprite and its label.
			if (pDef.AttributeMap["BannerVisible"] != null && bool.Parse((string)pDef.AttributeMap["BannerVisible"])) {
				if (pDef.AttributeMap["Banner"] != null) {
					Debug.Log ("Banner :" + pDef.GetAttributeValue ("Banner"));
					banner.spriteName = pDef.GetAttributeValue ("Banner");
					banner.MakePixelPerfect ();
					banner.enabled = true;
				}
				if (pDef.AttributeMap ["BannerText"] != null) {
					bannerText.text = pDef.GetAttributeValue ("BannerText");
					bannerText.enabled = true;
				}
			} else {
				banner.enabled = false;
				bannerText.enabled = false;
			}
		}

		if (okButton != null) {
			if (pDef.AttributeMap[PopupController.KEY_OK_BTN_LABEL] != null) {
				okButtonLabel.text = pDef.GetAttributeValue (PopupController.KEY_OK_BTN_LABEL);
				// With an OK label alone the OK button is centred, and the cancel button keeps an
				// active object with its sprite hidden and a blank label.
				okButton.transform.localPosition = Vector3.zero;
				if(cancelButton != null)
				{
					cancelButton.target.enabled = false;
					cancelButton.gameObject.active = true;
					cancelButtonLabel.text = " ";
				}
			}
			if (pDef.AttributeMap["OKButtonVisible"] != null) {
				bool visible = bool.Parse(((string)pDef.AttributeMap["OKButtonVisible"]));
				okButton.gameObject.SetActiveRecursively(visible);
				if(!visible)
				{
					okButtonLabel.text = " ";
				}
			}

			// Applied after the centring above, so it overrides it; the two-argument Vector3 sets
			// z to 0.
			if (pDef.AttributeMap["OKButtonPosition"] != null) {
				string[] pos = pDef.GetAttributeValue("OKButtonPosition").Split(',');
				if(pos.Length == 2)
				{
					okButton.transform.localPosition = new Vector3(float.Parse(pos[0]),
					                                              float.Parse(pos[1]));
				}
			}
			
		}
		
		if (cancelButton != null) {
			if (pDef.AttributeMap["CancelButtonLabel"] != null) {
				cancelButton.target.enabled = true;
				cancelButton.gameObject.active = true;
				cancelButtonLabel.text = pDef.GetAttributeValue ("CancelButtonLabel");
				// A cancel label switches to a fixed side-by-side layout, OK at x 240 and cancel
				// at x -242, replacing any OKButtonPosition set above.
				okButton.transform.localPosition = new Vector3(240, 28, 0);
  				cancelButton.transform.localPosition = new Vector3(-242, 28, 0);

			}
			if (pDef.AttributeMap["CancelButtonVisible"] != null) {
				bool visible = bool.Parse(((string)pDef.AttributeMap["CancelButtonVisible"]));
				// Hiding blanks the label as well, since the label may not be a child of the
				// deactivated object.
				cancelButton.gameObject.SetActiveRecursively(visible);
				if(!visible)
				{
					cancelButtonLabel.text = " ";
				}
			}
		}
		
		if (closeButton != null) {
			if (pDef.AttributeMap["CloseButtonVisible"] != null) {
				bool visible = bool.Parse(((string)pDef.AttributeMap["CloseButtonVisible"]));
				closeButton.target.enabled = visible;
				closeButton.gameObject.active = visible;
			}
		}
		
		// Reached only when every parse above succeeded.
		isReady = true;
	}

	/// <summary>
	/// Uses only Title, Message and the two button labels, with fixed coordinates on y -168 and no
	/// null checks on the widgets.
	/// </summary>
	public override void SetupPopUp (PopupController.PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		base.responseHandler = pHandler;

		if (pDef.AttributeMap["Title"] != null) {
			title.text = pDef.GetAttributeValue ("Title");
		}
		if (pDef.AttributeMap["Message"] != null) {
			message.text = pDef.GetAttributeValue("Message");
		}

		// An OK-only dialog shows the close button and keeps cancel active but invisible, as in
		// the other overload.
		if (pDef.AttributeMap[PopupController.KEY_OK_BTN_LABEL] != null) {
			okButtonLabel.text = pDef.GetAttributeValue (PopupController.KEY_OK_BTN_LABEL);
			okButton.transform.localPosition = new Vector3(0, -168, 0);
			closeButton.target.enabled = true;
			closeButton.gameObject.active = true;

			cancelButton.target.enabled = false;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = " ";
		}
		
		// Runs after the OK block, so with both labels the close button is hidden and OK and
		// cancel sit at x 75 and -75.
		if (pDef.AttributeMap["CancelButtonLabel"] != null) {

			cancelButton.transform.localPosition = new Vector3(-75, -168, 0);
			okButton.transform.localPosition = new Vector3(75, -168, 0);
			closeButton.target.enabled = false;
			closeButton.gameObject.active = false;
			cancelButton.target.enabled = true;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = pDef.GetAttributeValue ("CancelButtonLabel");
		}

		isReady = true;
	}

	/// <summary>
	/// Clears isReady while the tween plays, so input waits for the end of the animation.
	/// </summary>
	public override void Show ()
	{
		GetComponent<UIPanel>().enabled = true;

		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;

		isShowing = true;
		isReady = false;
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			// The tween invokes this method name on eventReceiver when it finishes.
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset ();
			animationObject.enabled = true;
		} else {
			OnShowAnimationEnd ();
		}
	}

	/// <summary>
	/// The screen plane is hidden before the reverse tween starts, so the dimming vanishes at once.
	/// </summary>
	public override void Hide ()
	{
		screenPlane.enabled = false;
		isReady = false;
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			// Reversing the same tween scales the popup back down instead of needing a second
			// animation.
			animationObject.reverseTween = true;
			animationObject.Reset ();
			animationObject.enabled = true;
		} else {
			OnHideAnimationEnd ();
		}
	}

	public override void FinishShow ()
	{
		// Re-enables the plane in case Hide ran in between.
		screenPlane.enabled = true;
		base.FinishShow ();
	}

	public override void FinishHide ()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		base.FinishHide();
		// Destruction follows the base bookkeeping; a hidden popup cannot be shown again.
		UnityEngine.Object.Destroy (gameObject);
	}

	public override void ConfirmPressed ()
	{
		// An assigned button whose object setup deactivated makes the press a no-op; an unassigned
		// button passes straight to the base.
		if (okButton != null && okButton.gameObject.active == false) {
			return;
		}

		base.ConfirmPressed ();
	}

	public override void CancelPressed ()
	{
		if (cancelButton != null && cancelButton.gameObject.active == false) {
			return;
		}
		base.CancelPressed ();
	}

	public override void ClosePressed ()
	{
		if (closeButton != null && closeButton.gameObject.active == false) {
			return;
		}

		base.ClosePressed ();
	}
	#endregion
}
