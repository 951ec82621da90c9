/*
 * A one-use popup that shows a definition's icon, localized name and description, scaling in and
 * out with a bouncing tween. Show activates the screen plane with its sprite hidden and plays the
 * tween forward. FinishShow then shows the sprite. Hide plays the tween in reverse unless
 * skipAnimation is set. FinishHide deactivates the plane and destroys the popup.
 */
using UnityEngine;

public class UpgradePopup : PopupController {
	
	[SerializeField] private TweenScaleWithBounce animationObject;
	[SerializeField] private UISprite screenPlane;
	[SerializeField] private UISprite icon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel descriptionLabel;
	
	public override PopupType GetPopupType() {
		return PopupType.Upgrade;
	}
	
	// shows what the upgrade button would buy: its icon, name and description
	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		responseHandler = pHandler;
		
		Localization localization = Localization.instance;
		icon.spriteName = pDef.GetAttributeValue("icon");
		icon.MakePixelPerfect();
		nameLabel.text = localization.Get(pDef.GetAttributeValue("name"));
		descriptionLabel.text = localization.Get(pDef.GetAttributeValue("Description"));
		
		// Show clears isReady again when it starts.
		isReady = true;
	}
	
	public override void Show() {
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		// With no tween assigned, the end handler runs at once.
		if(animationObject) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnShowAnimationEnd();
		}
	}
	
	// skipAnimation: the popup goes at once, so that the next one can show
	public override void Hide() {
		screenPlane.enabled = false;
		isReady = false;
		
		// With skipAnimation, or with no tween, the hide ends in the same call.
		if(animationObject && !skipAnimation) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow() {
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	public override void FinishHide() {
		screenPlane.gameObject.active = false;
		base.FinishHide();
		
		// The popup is destroyed after each hide, so every showing needs a new instance.
		Destroy(this.gameObject);
	}
}
