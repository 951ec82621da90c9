/*
 * Drives a general lobby message popup whose icon, texts, layout, buttons and optional countdown
 * all come from definition attributes. SetupPopUp applies them in order, with the explicit
 * visibility keys last so they override the layout chosen by the label keys. After the show tween
 * ends, FinishShow starts an iTween value run for the countdown. When the run completes, the popup
 * hides itself, and FinishHide reports Timesup to the response handler before destroying the
 * object.
 */
using UnityEngine;
using Definition = ixrinia.belrivik.Data.Definition;
using Configuration = ixrinia.belrivik.Data.Configuration;

public class LobbyPopup : PopupController {
	
	public delegate void TimesUpHandler();
	public TimesUpHandler timesupHandler;
	
	private const float COUNT_DOWN_LIMIT = 60;
	
	[SerializeField] private UISprite	popupIcon;
	[SerializeField] private UISprite  	screenPlane;
	[SerializeField] private UILabel 	title;
	[SerializeField] private UILabel 	message;
	[SerializeField] private UISprite	messageIcon;
	[SerializeField] private UILabel	countDownMessage;
	[SerializeField] private UILabel	iconMessage;
	[SerializeField] private UILabel 	okButtonLabel;
	[SerializeField] private UILabel 	cancelButtonLabel;
	[SerializeField] private UIImageButton	okButton;
	[SerializeField] private UIImageButton	cancelButton;
	[SerializeField] private UIImageButton	closeButton;
	
	[SerializeField] private TweenScaleWithBounce animationObject;
	
	private Definition def;
	private Configuration config;
	private float countDownLimit;
	private bool isCompleteCountDown;
	
	public override PopupType GetPopupType() {
		return PopupType.Lobby;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		SetupPopUp(pHandler, null, pDef);
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		responseHandler = pHandler;
		
		// Popup 아이콘 설정
		if(pDef.AttributeMap["PopupIcon"] != null) {
			popupIcon.spriteName = pDef.GetAttributeValue("PopupIcon");
			popupIcon.MakePixelPerfect();
		}else{
			popupIcon.enabled = false;
		}
		
		if(pDef.AttributeMap["Title"] != null) {
			title.text = pDef.GetAttributeValue("Title");
		}else{
			title.text = " ";
		}

		if(pDef.AttributeMap["Message"] != null) {
			message.text = pDef.GetAttributeValue("Message");
		}
		
		// Message Position
		if(pDef.AttributeMap["MessagePosition"] != null){
			// MessagePosition is "x,y"; other part counts are ignored, and z is fixed at -1.
			string[] pos = pDef.GetAttributeValue("MessagePosition").Split(',');
			
			if(pos.Length == 2){
				message.transform.localPosition = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), -1);
			}
		}
		
		//32byte 기준 Message LineWidth
		if(pDef.AttributeMap["MessageLineWidth"] != null){
			int lineWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
			message.lineWidth = lineWidth;
		}
		
		if(pDef.AttributeMap["MessagePivot"] != null){
			// Pivot names are matched ignoring case, so "left" or "TopLeft" both work; an unknown
			// name throws.
			UIWidget.Pivot pivot = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot), pDef.GetAttributeValue("MessagePivot"), true);
			message.pivot = pivot;
		}
		
		if(pDef.AttributeMap["CountDownSecond"] != null ) {
			//카운트 다운
			countDownLimit = int.Parse(pDef.GetAttributeValue("CountDownSecond"));
			countDownMessage.text = countDownLimit.ToString();
		}else{
			countDownMessage.text = " ";
		}
		
		
		//메세지 아이콘
		if(pDef.AttributeMap["MessageIcon"] != null){
			messageIcon.spriteName = pDef.GetAttributeValue("MessageIcon");	
			messageIcon.enabled = true;
		}else{
			messageIcon.enabled = false;
		}
		
		if(pDef.AttributeMap["IconMessage"] != null){
			iconMessage.text = pDef.GetAttributeValue("IconMessage");
		}else{
			iconMessage.text = " ";
		}
		
		
		// With only an OK label, the OK button is centred and the close button shown; the cancel
		// object stays active, but its target is disabled and its label blank.
		if(pDef.AttributeMap[KEY_OK_BTN_LABEL] != null) {
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			okButton.transform.localPosition = new Vector3(0, 0, 0);
			closeButton.target.enabled = true;
			closeButton.gameObject.active = true;
			cancelButton.target.enabled = false;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = " ";
		}
		
		if(pDef.AttributeMap["CancelButtonLabel"] != null) {
			// A cancel label puts cancel and OK side by side at x -120 and 120 and hides the close
			// button.
			cancelButton.transform.localPosition = new Vector3(-120, 0, 0);
			okButton.transform.localPosition = new Vector3(120, 0, 0);
			closeButton.target.enabled = false;
			closeButton.gameObject.active = false;
			
			cancelButton.target.enabled = true;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
		}
		
		// These visibility flags run after the label layout, so they win: CloseButtonVisible true
		// shows the close button even when a cancel label hid it.
		if(pDef.AttributeMap["CloseButtonVisible"] != null ) {
			bool isVisible =  bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
			this.closeButton.target.enabled = isVisible;
			this.closeButton.gameObject.active = isVisible;
		}
		
		if(pDef.AttributeMap["CancelButtonVisible"] != null ) {
			bool isVisible =  bool.Parse((string)pDef.AttributeMap["CancelButtonVisible"]);
			this.cancelButton.target.enabled = isVisible;
			this.cancelButton.gameObject.active = isVisible;
			if(!isVisible) {
				cancelButtonLabel.text = " ";
			}
		}
		
		if(pDef.AttributeMap["OKButtonVisible"] != null ) {
			bool isVisible =  bool.Parse((string)pDef.AttributeMap["OKButtonVisible"]);
			this.okButton.target.enabled = isVisible;
			this.okButton.gameObject.active = isVisible;
			if(!isVisible) {
				okButtonLabel.text = " ";
			}
		}
		
		isReady = true;
	}
	
	public override void Show() {
		this.GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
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
	
	public override void Hide() {
		screenPlane.enabled = false;
		isReady = false;
		
		if(animationObject) {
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
        base.FinishShow ();
        if(countDownLimit > 0) {
		    // The value runs linearly from 0 to the limit over the same number of seconds, so it
		    // advances one per second; iTween calls UpdateCountDown by name on each update and
		    // CompleteCountDown at the end.
		    iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", countDownLimit, "time", countDownLimit, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCountDown", "oncomplete", "CompleteCountDown"));
        }
	}
	
	public override void FinishHide() {
		this.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
        base.FinishHide();
		
        // A countdown that ran out is reported as Timesup, and a popup closed any other way is
        // not.
        if (isCompleteCountDown && responseHandler != null)
        {
            responseHandler(PopupResponse.Timesup);
        }

		Destroy(this.gameObject);
	}
	
	private void UpdateCountDown(float value) {
		// Shows the remaining seconds rounded to a whole number and never below 0: with a
		// 10-second limit, 3.4 seconds elapsed shows 7.
		countDownMessage.text = System.Math.Max(0, countDownLimit - value).ToString("0");
	}

    public void CompleteCountDown()
    {
        // Hide starts the closing, and this flag is what FinishHide checks to send Timesup.
        this.Hide();
        isCompleteCountDown = true;
    }
}
