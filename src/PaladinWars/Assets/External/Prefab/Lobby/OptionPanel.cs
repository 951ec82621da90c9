/*
 * Runs the options screen. It shows the version, binds the back, tutorial and support buttons to
 * handlers, and mirrors the stored sound and music volumes into two sliders. Each slider change is
 * written straight to the user profile, and the audio manager then reloads the volumes, so no
 * separate save step is needed. Escape closes the top popup if one is showing and otherwise acts
 * like the back button.
 */
using UnityEngine;
using System;

public class OptionPanel : MonoBehaviour {

	[SerializeField] private GameObject backButton;
	[SerializeField] private GameObject tutorialButton;
	[SerializeField] private GameObject csButton;
	[SerializeField] private UISlider sfxSlider;
	[SerializeField] private UISlider bgmSlider;
	[SerializeField] private UILabel versionLabel;
	
	private float sfxVolume = 0f;
	private float bgmVolume = 0f;
	
	private TweenPosition soundButtonTween;
	private bool showingSoundsetting;
	
	private GameLanguage orgLanguage;
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			PopupManager popupManager = Manager.PopupManager;
			if (popupManager.IsShowing) {
				popupManager.HideLastPopup();
			}else{
				Manager.SceneManager.OnClickBack();
			}
		}
	}
	
	void Start () {
		
	}
	
	void OnEnable () {
		versionLabel.text = Manager.Version;
		
		// Each handler is removed before it is added, so enabling the panel again does not attach
		// it twice.
		UIButtonEventDispatcher buttonBack = backButton.GetComponent<UIButtonEventDispatcher>();
		if(buttonBack != null)
		{	buttonBack.ClickHandler -= HandleBackButtonClick;
			buttonBack.ClickHandler += HandleBackButtonClick;
		}
		
		UIButtonEventDispatcher buttonTutorial = tutorialButton.GetComponent<UIButtonEventDispatcher>();
		if(buttonTutorial != null)
		{	buttonTutorial.ClickHandler -= HandleTutorialButtonClick;
			buttonTutorial.ClickHandler += HandleTutorialButtonClick;
		}
		
		UIButtonEventDispatcher buttonCS = csButton.GetComponent<UIButtonEventDispatcher>();
		if(buttonCS != null)
		{	buttonCS.ClickHandler -= HandleCSButtonClick;
			buttonCS.ClickHandler += HandleCSButtonClick;
		}
		
		ResetUI();
	}
	
	/// <summary>
	/// Loads the stored volumes so the sliders show the profile's values each time the panel is
	/// enabled.
	/// </summary>
	void ResetUI () {
		sfxVolume = Manager.UserProfileManager.SoundEffectVolume;
		sfxSlider.sliderValue = sfxVolume;
		
		bgmVolume = Manager.UserProfileManager.BackgroundMusicVolume;
		bgmSlider.sliderValue = bgmVolume;
	}
	
	private void OnSFXSliderChange (float stepValue) {
		sfxVolume = stepValue;
		// A preview sound plays at the new volume only when the value changed, so a call that
		// repeats the stored value stays silent.
		if (Manager.UserProfileManager.SoundEffectVolume != sfxVolume) {
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning, sfxVolume);
		}
		Manager.UserProfileManager.SoundEffectVolume = sfxVolume;
		Debug.Log("SFX Volume: "+sfxVolume);
		Manager.Audio.ReloadSoundVolume();
	}
	
	private void OnBGMSliderChange (float stepValue) {
		bgmVolume = stepValue;
		if (Manager.UserProfileManager.BackgroundMusicVolume != bgmVolume) {
			Manager.Audio.SoundControl.PlayBGMWithVolume(bgmVolume);
		}
		Manager.UserProfileManager.BackgroundMusicVolume = bgmVolume;
		Manager.Audio.ReloadSoundVolume();
	}
	
	private void HandleBackButtonClick(GameObject sender)
	{
		Manager.Audio.ReloadSoundVolume();
		Manager.SceneManager.OnClickBack();
	}
	
	/// <summary>
	/// A step of 0.2 is applied only if the result stays within 0 to 1; from 0.1 the step gives
	/// -0.1 and is ignored, so the value stays at 0.1.
	/// </summary>
	private void SFXdecrease () {
		float newValue = sfxSlider.sliderValue - 0.2f;
		Debug.Log("newValue :"+newValue+ "= sliderValue :"+ sfxSlider.sliderValue + " - " + 1 /sfxSlider.numberOfSteps );
		if (newValue >= 0) {
			sfxSlider.sliderValue = newValue;
			OnSFXSliderChange(newValue);
		}
	}
	
	private void SFXincrease () {
		float newValue = sfxSlider.sliderValue + 0.2f;
		Debug.Log("newValue :"+newValue+ "= sliderValue :"+ sfxSlider.sliderValue + " + " + 1 /sfxSlider.numberOfSteps );
		if (newValue <= 1) {
			sfxSlider.sliderValue = newValue;
			OnSFXSliderChange(newValue);
		}
	}
	
	
	/// <summary>
	/// Music uses the same stepping rule as sound effects: a step of 0.2, applied only while the
	/// result stays within 0 to 1.
	/// </summary>
	private void BGMdecrease () {
		float newValue = bgmSlider.sliderValue - 0.2f;
		if (newValue >= 0) {
			bgmSlider.sliderValue = newValue;
			OnBGMSliderChange(newValue);
		}
	}
	
	private void BGMincrease () {
		float newValue = bgmSlider.sliderValue + 0.2f;
		if (newValue <= 1) {
			bgmSlider.sliderValue = newValue;
			OnBGMSliderChange(newValue);
		}
	}
	
	private void HandleTutorialButtonClick(GameObject sender)
	{	
		// The game mode and tutorial flag are set before the scene load begins, so both are in
		// place when PlayGame loads.
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
		Manager.UserProfileManager.ActiveTutorial = true;
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
	}
	
	private void HandleCSButtonClick(GameObject sender)
	{	
		Manager.M2Wrapper.ShowCustomerSupport();
	}
}
