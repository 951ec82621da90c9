/*
 * Shows one tutorial step: a portrait that slides into place on the left or right, a localized
 * message, an optional voice clip and a next button. SetupPopUp stores the step's definition and
 * calls LoadDialog, which resets the widgets and places the portrait and box, then hands off to
 * dialogBoxMoveEnd to fill the text, play the voice and reveal the button. There is no show or
 * hide tween. Show and Hide go straight to their end handlers.
 */
using UnityEngine;
using Definition = ixrinia.belrivik.Data.Definition;
using Configuration = ixrinia.belrivik.Data.Configuration;

public class DialogPopup : PopupController {
	
	public const int CHAR_SHOW_LPOINTX = -124;
	public const int CHAR_HIDE_LPOINTX = -650;
	public const int CHAR_SHOW_RPOINTX = 124;
	public const int CHAR_HIDE_RPOINTX = 650;
	
	private const string RESOURCE_STAGE_VO_DIR = "Sound/VO/tutorial/";
	
	
	[SerializeField] private UISprite screenPlane;
	[SerializeField] private UILabel message;
	
	[SerializeField] private UIButton nextButton;
	[SerializeField] private UILabel nextButtonLabel;
	
	//튜토리얼에 필요한 요소들
	
	[SerializeField] private UISprite charSprite;
	[SerializeField] private TweenPosition dialogBox;
	[SerializeField] private TweenPosition charTween;
	
	
	private Definition def;
	private TutorialConfiguration config;
	
	private TutorialType tType; //튜토리얼 타입 추가로 튜토리얼팝업 빌드 가능
	private System.Collections.ArrayList tutorialList;
	private int tutorialIndex;
	
	private AudioSource playingSfx; // 음성을 재생하는 레퍼런스
	
	
	public override PopupType GetPopupType() {
		return PopupType.Tutorial;
	}
	
	
	
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		SetupPopUp(pHandler, null, pDef);
	}
	
	
	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		responseHandler = pHandler;
		def = pDef;
		
		// The tween is taken from the portrait itself, replacing whatever was assigned to
		// charTween in the inspector.
		charTween = charSprite.GetComponent<TweenPosition>();
		
		LoadDialog();
		
		isReady = true;
	}
	
	public override void Show() {
		this.GetComponent<UIPanel>().enabled = true;
		// The backdrop object is activated, but its sprite stays off until FinishShow enables it.
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		OnShowAnimationEnd();
	}
	
	public override void Hide() {
		screenPlane.enabled = false;
		isReady = false;
		
		OnHideAnimationEnd();
		
		// A voice line that is still playing is cut off when the dialog closes.
		if( playingSfx != null ) {
			playingSfx.Stop ();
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
		
		Destroy(this.gameObject);
	}
	
	
	
	
	private void LoadDialog() {
		// The button, its label and the message start hidden or empty so nothing from the previous
		// step shows before dialogBoxMoveEnd fills them.
		nextButton.gameObject.active = false;
		nextButtonLabel.text = string.Empty;
		message.enabled = false;
		
		//튜토 얼굴
		if( def.AttributeMap["tutorFace"] != null ) {
			charSprite.spriteName = def.GetAttributeValue("tutorFace");
			charSprite.MakePixelPerfect();
		}
		
		//튜토 방향
		string direction = string.Empty;
		
		if( def.AttributeMap["charDirection"] != null ) {
			direction = def.GetAttributeValue("charDirection");
		}
		
		// Only the exact text "RIGHT" faces the portrait right; a missing or other value flips it
		// 180 degrees about Y and sends it to the left point.
		if( direction == "RIGHT" ) {
			charSprite.transform.eulerAngles = new Vector3(0, 0, 0);
			// The slide runs only when the portrait is not already at the target x, and it starts
			// from wherever the portrait is now, keeping y and z.
			if(charSprite.cachedTransform.localPosition.x != CHAR_SHOW_RPOINTX) {
				charTween.from = charSprite.cachedTransform.localPosition;
				charTween.to = new Vector3(CHAR_SHOW_RPOINTX, charSprite.cachedTransform.localPosition.y, charSprite.cachedTransform.localPosition.z);
				
				charTween.Reset();
				charTween.enabled = true;
		    }
		    				
		} else {
			charSprite.transform.eulerAngles = new Vector3(0, -180, 0);
			if(charSprite.cachedTransform.localPosition.x != CHAR_SHOW_LPOINTX) {
				charTween.from = charSprite.cachedTransform.localPosition;
				charTween.to = new Vector3(CHAR_SHOW_LPOINTX, charSprite.cachedTransform.localPosition.y, charSprite.cachedTransform.localPosition.z);
				charTween.Reset();
				charTween.enabled = true;
		    }
		}
		
		//Dialog scale
		if(def.AttributeMap["dialogPosition"] != null ) {
			// dialogPosition is "x,y"; any other number of parts leaves the box where it is. Every
			// branch ends in dialogBoxMoveEnd.
			string[] pos = def.GetAttributeValue("dialogPosition").Split(',');
			if(pos.Length == 2) {
				dialogBox.cachedTransform.localPosition = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), 0.0f);
				dialogBoxMoveEnd();
			}else{
				dialogBoxMoveEnd();
			}
		}else{
			dialogBoxMoveEnd();
		}
	}
	
	private void dialogBoxMoveEnd() {
		if(def.AttributeMap["message"] != null) {
			
			// With messageTag set, the localized message is a format string whose {0} receives the
			// localized name of the selected hero; a hero other than the three listed leaves the
			// name key empty.
			if( def.AttributeMap["messageTag"] != null) {
				string heroName = string.Empty;
				string selectedHeroName = Manager.UserProfileManager.GetSelectedHero();
				
				if(selectedHeroName == "Hero1") heroName = "txt_Hero01Name";
				if(selectedHeroName == "Hero2") heroName = "txt_Hero02Name";
				if(selectedHeroName == "Hero3") heroName = "txt_Hero03Name";
				
				message.text = string.Format(Localization.instance.Get(def.GetAttributeValue("message")), Localization.instance.Get(heroName));
			} else {
            	message.text = Localization.instance.Get(def.GetAttributeValue("message"));
			}
			
            	message.enabled = true;
            }
            
            // The next button and the voice clip appear only for steps that define
            // nextButtonLabel.
            if(def.AttributeMap["nextButtonLabel"] != null) {
        	nextButtonLabel.text = def.GetAttributeValue("nextButtonLabel");
        	
        	if(def.AttributeMap["sound"] != null) {
        		string sfxPath = null;
				try {
					// 음성 재생
					if( playingSfx != null ) {
						playingSfx.Stop ();
					}
					
					sfxPath = RESOURCE_STAGE_VO_DIR + def.GetAttributeValue("sound");
					// The clip path is Sound/VO/tutorial/ plus the sound attribute; an exception
					// here is logged with that path, and the step goes on without sound.
					AudioClip voice = (AudioClip)Resources.Load(sfxPath);
					
					playingSfx = Manager.Audio.Play( voice );
					
				} catch (System.Exception ex) {
				
					// 레즈파일이 없으면
					Debug.LogError("** EXCEPTION " + sfxPath + "\n"+ex.Message);
					Debug.Log("Fail to play SFX");
					
				}

			}
			
			nextButton.gameObject.active = true;
		}
	}
	private System.Collections.IEnumerator WaitToActivateButton( float length ) {
		yield return new WaitForSeconds( length );
		
		nextButton.gameObject.active = true;
	}
	
	public void NextPressed() {
		// With nextSection set, the popup reports Close and hides itself; otherwise it only
		// reports Confirm, and this method does not hide it.
		if(def.AttributeMap["nextSection"] != null) {
			if(responseHandler != null) {
				responseHandler(PopupResponse.Close);
			}
			Manager.PopupManager.HidePopup(showTicket);
			
		} else {
			if(responseHandler != null) {
				responseHandler(PopupResponse.Confirm);
			}
		}
	}
}
