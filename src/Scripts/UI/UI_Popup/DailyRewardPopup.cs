/*
 * Builds a seven-day reward strip from a template cell and shows it as a popup with a bounce-scale
 * tween. SetupPopUp fills the title, message and close button from the definition, then creates
 * one cell per day, asking the daily reward manager which day is today and the gift configuration
 * for each day's item. Show and Hide play the same tween forward or reversed and let it call back
 * by method name, and FinishHide then destroys the object.
 */
using UnityEngine;
using Definition = ixrinia.belrivik.Data.Definition;
using Configuration = ixrinia.belrivik.Data.Configuration;

public class DailyRewardPopup : PopupController {
	
	[SerializeField] private UISprite screenPlane;
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel message;
	
	[SerializeField] private UIImageButton closeButton;
	[SerializeField] private TweenScaleWithBounce animationObject;
	
	[SerializeField] private Transform dayContent;
	[SerializeField] private DailyRewardContent dailyRewardContent;
	
	private Definition def;
	private Configuration config;
	
	[SerializeField] private PopupType popupType = PopupType.DailyReward;
	
	private int imageScale = 71;
	
	public override PopupType GetPopupType() {
		return popupType;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;
		def = pDef;
		
		if(pDef.AttributeMap["Title"] != null) {
			title.text = pDef.GetAttributeValue("Title");
		}
		if(pDef.AttributeMap["Message"] != null) {
			message.text = pDef.GetAttributeValue("Message");
		}
		
		// 닫기 버튼 설정
		if( closeButton != null && pDef.AttributeMap["CloseButtonVisible"] != null ) {
			// bool.Parse accepts only "true" or "false", ignoring case; any other text throws, so
			// the attribute must hold one of those.
			bool isVisible =  bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
			closeButton.target.enabled = isVisible;
			closeButton.gameObject.active = isVisible;
		}
		
		
		
		// Days run 1 to 7, and the same number is compared with the manager's award day and used
		// as the gift config key.
		for(int i = 1; i <= 7; ++i)
		{
			DailyRewardContent newDailyRewardContent = (DailyRewardContent)Instantiate(dailyRewardContent);
			
			Transform newTransform = newDailyRewardContent.gameObject.transform;
			
			newTransform.parent = dayContent.transform;
            newTransform.localScale = Vector3.one;
			Vector3 newPosition = Vector3.zero;
			// Mathf.Ceil(3.5f) is 4, so cells are centred on day 4 at 110-unit spacing: day 1 sits
			// at x = -330, day 4 at 0 and day 7 at 330.
			newPosition.x = (i - Mathf.Ceil(3.5f)) * 110.0f;
			newPosition.y = -2;
			newTransform.localPosition = newPosition;
			
			bool isToday = Manager.DailyRewardManager.AwardGift == i;
			Definition item = Manager.GiftConfig.GetDefinitionByInternalKey( i.ToString() );
			
			newDailyRewardContent.SetupContent(item, isToday);
		}
		
        
		isReady = true;
    }
	
	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		responseHandler = pHandler;
        
        if(pDef.AttributeMap["Title"] != null) {
            title.text = pDef.GetAttributeValue("Title");
        }
        if(pDef.AttributeMap["Message"] != null) {
            message.text = pDef.GetAttributeValue("Message");
        }
		
		isReady = true;
	}
	
	
	public override void Show() {
		this.GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
        if(animationObject) {
			// When it finishes, the tween calls OnShowAnimationEnd by name on this object; Reset
			// rewinds it so it replays from the start each time.
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide() {
		screenPlane.enabled = false;
		isReady = false;
		
		if(animationObject) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished	= "OnHideAnimationEnd";
			// The same tween played in reverse shrinks the popup away and ends in
			// OnHideAnimationEnd.
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow() {
		screenPlane.enabled = true;
        base.FinishShow ();
	}
	
	public override void FinishHide() {
		this.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
        base.FinishHide();
		
		// The object is destroyed once hidden, so showing the popup again needs a new instance.
		Destroy(this.gameObject);
	}
	
	public override void ClosePressed() {
		// While CloseButtonVisible keeps the close button hidden, close presses are dropped.
		if( closeButton != null && closeButton.gameObject.active == false) 
			return;
		
		base.ClosePressed ();
	}
	
}
