/*
 * Shows and edits user options: sound effect and music volume, PVP auto-login, language, tutorial
 * replay, data restore and the version label. Slider and list callbacks only update the local
 * fields; they reach UserProfileManager in ApplySetting when the popup is closed. ResetUI loads
 * the stored profile into the controls and runs again after a confirmed restore. The restore
 * prompt is a second popup, of type Massage, built from a Hashtable definition, whose answer comes
 * back to ResetDateResponse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OptionPopup : PopupController
{
	
	
	//===========instance UI==================
	[SerializeField]
	UISprite screenPlane;
	[SerializeField]
	TweenScaleWithBounce animationObject;
	
	[SerializeField]
	UIPopupListAdv languagePopupList;
	
	[SerializeField]
	UIEnhancedImageButton tutorialButton;
	[SerializeField]
	UIImageButton autoLoginThumb;
	[SerializeField]
	UISlider autoLoginSlider;
	[SerializeField]
	UISlider sfxSlider;
	[SerializeField]
	UISlider bgmSlider;
	
	[SerializeField]
	UILabel versionLabel;
	
	/// <summary>
	/// Pending values, held here until ClosePressed commits them.
	/// </summary>
	float sfxVolume;
	float bgmVolume;
	GameLanguage selectedLangguage;
	bool autoLogin;
	//===============================
	
	
	//=============PRIVATE PROPERTY=================
	Definition def;
	Configuration config;
	//=============PRIVATE===========================
	
	#region instance Method
	public override PopupType GetPopupType ()
	{
		return PopupType.Option;
	}
	
	public override void SetupPopUp (PopupController.PopupHandler pHandler, Definition pDef)
	{
		base.responseHandler = pHandler;

		// Uses every GameLanguage name, so the list entries match what OnLanguageChange parses
		// back.
		List<string> languageItems = new List<string>();
		foreach(GameLanguage language in Enum.GetValues(typeof(GameLanguage)))
		{
			languageItems.Add(Enum.GetName(typeof(GameLanguage),language));
		}
		// AddRange appends to the prefab's items, so setting up the same instance twice lists each
		// language twice.
		languagePopupList.items.AddRange(languageItems);
		ResetUI();
		isReady = true;
	}
	
	public override void Show ()
	{
		GetComponent<UIPanel>().enabled = true;
		
		// The plane stays off during the scale-in and FinishShow turns it on.
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		
		isShowing = true;
		isReady = false;
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset ();
			animationObject.enabled = true;
		} else {
			OnShowAnimationEnd ();
		}
	}
	
	public override void Hide ()
	{
		screenPlane.enabled = false;
		isReady = false;
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset ();
			animationObject.enabled = true;
		} else {
			OnHideAnimationEnd ();
		}
	}
	
	public override void FinishShow ()
	{
		screenPlane.enabled = true;
		base.FinishShow ();
	}
	
	public override void FinishHide ()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		base.FinishHide();
		UnityEngine.Object.Destroy (gameObject);
	}
	
	public override void ClosePressed ()
	{
		// isReady is cleared by Show and Hide, so presses during a transition are dropped.
		if (isReady && isShowing) {
			// The settings are applied before the handler is told, so it sees the new values;
			// saving and the auto-login notice come after the hide request.
			ApplySetting();
			if (responseHandler != null) {
				responseHandler(PopupResponse.Close);
			}
			Debug.Log(this.name + "- ClosePressed ");
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.PopupClose);
			Manager.PopupManager.HidePopup(showTicket);
			Manager.UserProfileManager.SaveOptionSetting();
			
			Manager.NetworkEventManager.AutoLoginChange();
		}
	}
	#endregion

	#region Method
	
	void ResetUI()
	{
		UserProfileManager upm = Manager.UserProfileManager;
		// A locked tutorial button also makes TutorialPressed return early.
		if(!upm.isPassedTutorial)
		{
			tutorialButton.enabled = false;
		}
		
		sfxVolume = upm.SoundEffectVolume;
		sfxSlider.sliderValue = sfxVolume;
		bgmVolume = upm.BackgroundMusicVolume;
		bgmSlider.sliderValue = bgmVolume;
		
		// The slider has two stops, 1 for on and 0 for off, and the thumb sprite tracks the state.
		if(upm.PVPAutoLogin)
		{

			autoLoginSlider.sliderValue = 1;
			autoLoginThumb.target.spriteName = "bt_blue_frame";
			autoLoginThumb.normalSprite = "bt_blue_frame";
		}
		else
		{
			autoLoginSlider.sliderValue = 0;
			autoLoginThumb.target.spriteName = "bt_blue_frame_disable";
			autoLoginThumb.normalSprite = "bt_blue_frame_disable";
		}

		
		languagePopupList.selection = Enum.GetName(typeof(GameLanguage),upm.CurrentLanguage);
		
		//SFXSlider 버튼이 눌렸을 때
		UIEventListener.Get(sfxSlider.thumb.gameObject).onPress -= OnPressSFXThumb;
		// Paired with the removal just before, so the thumb keeps a single subscription when
		// ResetUI runs again after a restore.
		UIEventListener.Get(sfxSlider.thumb.gameObject).onPress += OnPressSFXThumb;
		//BGMSlider 버튼이 눌렸을 때
		UIEventListener.Get(bgmSlider.thumb.gameObject).onPress -= OnPressBGMThumb;
		UIEventListener.Get(bgmSlider.thumb.gameObject).onPress += OnPressBGMThumb;
		
		// Replays the music at the stored volume so the preview matches the slider.
		Manager.Audio.SoundControl.PlayBGMWithVolume(bgmVolume);
		//===========================================================
		versionLabel.text = Manager.Version;
		
		
	}
	
	
	
	void ApplySetting()
	{
		Debug.Log("ApplySetting");
		// Only values that differ are written to the profile.
		if(Manager.UserProfileManager.BackgroundMusicVolume != bgmVolume)
		{
			Manager.UserProfileManager.BackgroundMusicVolume = bgmVolume;
		}
		if(Manager.UserProfileManager.SoundEffectVolume != sfxVolume)
		{
			Manager.UserProfileManager.SoundEffectVolume = sfxVolume;
		}
		
		if(Manager.UserProfileManager.PVPAutoLogin != autoLogin)
		{
			Manager.UserProfileManager.PVPAutoLogin = autoLogin;
		}

		if(Manager.UserProfileManager.CurrentLanguage != selectedLangguage)
		{
			Manager.UserProfileManager.CurrentLanguage = selectedLangguage;
		}


		// Pushes the new volumes to the audio system after the profile is updated.
		Manager.Audio.ReloadSoundVolume();
		
		
	}
	
	void InfoPressed()
	{
		Manager.M2Wrapper.ShowCustomerSupport();
		Debug.Log("InfoPressed");
	}
	
	void ResetDatePressed()
	{
		// The keys match those read by MessagePopup.SetupPopUp: an OK and a cancel label give the
		// two-button layout.
		Hashtable ht = new Hashtable();
		ht.Add("Title", " ");
		ht.Add("Message", Localization.instance.Get("txt_RestoreDataMsg"));
		ht.Add(KEY_OK_BTN_LABEL, Localization.instance.Get("txt_Yes"));
		ht.Add("CancelButtonLabel", Localization.instance.Get("txt_No"));
		ht.Add("PopupIcon", "icon_caution");

		
		// The Definition is named by the template's numeric id, the Massage value as a string.
		int templateId = (int)PopupType.Massage;
		Definition pDef = new Definition(templateId.ToString());
		pDef.AttributeMap = ht;
		Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(ResetDateResponse),pDef);
		Debug.Log("ResetDatePressed");
	}
	
	void TutorialPressed()
	{
		if(!tutorialButton.enabled)
		{
			return;
		}
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Tutorial);
	}
	
	void AutoLoginChange(float stepValue)
	{
		// Only an exact 1 turns auto-login on; any other step value, such as 0, turns it off.
		if(stepValue == 1)
		{
			autoLogin = true;
			autoLoginThumb.target.spriteName = "bt_blue_frame";
			autoLoginThumb.normalSprite = "bt_blue_frame";
		}
		else
		{
			autoLogin = false;
			autoLoginThumb.target.spriteName = "bt_blue_frame_disable";
			autoLoginThumb.normalSprite = "bt_blue_frame_disable";
		}
	}
	
	void OnPressBGMThumb(GameObject go, bool pressed)
	{
		// The preview plays on release, not on every step while dragging.
		if(pressed == false)
		{
			Manager.Audio.SoundControl.PlayBGMWithVolume(bgmVolume);
		}
	}
	
	void OnBGMChange(float stepValue)
	{
		// Stored only; the music is replayed by OnPressBGMThumb and the profile changes on close.
		bgmVolume = stepValue;		
	}
	
	void OnPressSFXThumb(GameObject go, bool pressed)
	{
	}
	
	void OnSFXChange(float stepValue)
	{
		sfxVolume = stepValue;		
	}

	void OnLanguageChange(string selectedItem)
	{
		// Enum.Parse is case-sensitive here, which holds because the items came from Enum.GetName.
		selectedLangguage = (GameLanguage)Enum.Parse(typeof(GameLanguage),selectedItem);
	}
	
	#endregion
	
	#region Response
	void TutorialResponse(PopupResponse response)
	{
		switch(response)
		{
			// Only Confirm loads the tutorial scene; Cancel and Close do nothing.
			case PopupResponse.Confirm:
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Tutorial);
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				break;
			
		}
	}
	
	void ResetDateResponse(PopupResponse response)
	{
		
		switch(response)
		{
			case PopupResponse.Confirm:
				// After the profile and game config are restored, ResetUI reloads the controls so
				// they show the restored values.
				Manager.UserProfileManager.RestoreSetting();
				Manager.UserProfileManager.RestoreGameConfig();
			ResetUI();
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				break;
			
		}
		
		
	}
	#endregion
}
