/*
 * Drives the title screen: animates glow sprites and the title image, wires the menu buttons to
 * their actions, and handles the Escape key as a two-step quit. Start begins a looping tween whose
 * callback fades the glow, OnEnable subscribes click handlers and shows the advert button only
 * when a banner is available, and the Start button loads the profile scene after a short delay.
 * Popups go through Manager.PopupManager, with exitPopupShowed tracking whether the quit prompt
 * has already been shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleEventListener : MonoBehaviour,AlertListener {
	[SerializeField] private SoundControl soundControl;
	[SerializeField] private AudioClip introSFX;
	
	[SerializeField] private GameObject startBt;
	[SerializeField] private GameObject optionBt;
	[SerializeField] private GameObject moregameBt;
	[SerializeField] private GameObject likeBt;
	[SerializeField] private GameObject privacyBt;
	[SerializeField] private GameObject advBt;

	[SerializeField] private tk2dSprite[] glow;
	[SerializeField] private UISprite title;
	/// <summary>
	/// Set by the first Start press so later presses do not queue another scene load.
	/// </summary>
	private bool passStartGame = false;
	private bool exitPopupShowed = false;
	private IDictionary advBanner;
	
	private void Start(){
		// Tweens a value from 1 to 0.3 and back each second forever; iTween calls UpdateAlpha by
		// name with it, so that method must keep its name and signature.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.3, "time", 1, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear, "onupdate", "UpdateAlpha"));
		
		title.MakePixelPerfect();
		// Scales the pixel-perfect size by 1.2 in x and y and sets the z scale to 0.
		title.transform.localScale = Vector3.Scale(title.transform.localScale,new Vector3(1.2f,1.2f,0));
	}
	
	private void UpdateAlpha(float value){
		for(int i=0;i<glow.Length;i++){
			glow[i].color = new Color(1,1,1,value);
		}
	}
	
	private void OnEnable(){
		UIButtonEventDispatcher dispatcher = startBt.GetComponent<UIButtonEventDispatcher>();
		
		if (dispatcher != null) {
			dispatcher.ClickHandler += OnClickStartGame;
		}
		
		dispatcher = optionBt.GetComponent<UIButtonEventDispatcher>();
		
		if (dispatcher != null) {
			dispatcher.ClickHandler += OnClickOption;
		}
		
		dispatcher = moregameBt.GetComponent<UIButtonEventDispatcher>();
		
		if (dispatcher != null) {
			dispatcher.ClickHandler += OnClickMoreGame;
		}
		
		dispatcher = likeBt.GetComponent<UIButtonEventDispatcher>();
		
		if (dispatcher != null) {
			dispatcher.ClickHandler += OnClickLike;
		}
		
		dispatcher = privacyBt.GetComponent<UIButtonEventDispatcher>();
		
		if (dispatcher != null) {
			dispatcher.ClickHandler += OnClickPrivacy;
		}
		
		Manager.M2Wrapper.LoadAdvBanner();
		advBanner = Manager.M2Wrapper.GetAdvBanner();
		// With no banner data the advert button is hidden and gets no click handler.
		if(advBanner.Count > 0){
			dispatcher = advBt.GetComponent<UIButtonEventDispatcher>();
			if (dispatcher != null) {
				dispatcher.ClickHandler += OnClickAdv;
			}
		}else{
			advBt.SetActiveRecursively(false);
		}
	}
	
	private void OnClickStartGame(GameObject sender){
		Debug.Log("OnClickStartGame");
		if(!passStartGame){
			StartCoroutine(WaitAndPlay(0.5f));
			passStartGame = true;
		}
	}
	
	private void OnClickOption(GameObject sender){
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
	}
	
	private void OnClickMoreGame(GameObject sender){
		Manager.M2Wrapper.ShowMoreApps();
	}
	
	private void OnClickLike(GameObject sender){
		Application.OpenURL("https://community.example/pages/game-community");
	}
	
	private void OnClickPrivacy(GameObject sender){
		Application.OpenURL("http://www.publisher.example/privacy.html");
	}
	
	/// <summary>
	/// Online, shows a banner popup whose Confirm opens the banner's url through
	/// OnClickBannerPopup; offline, shows a warning popup with no callback.
	/// </summary>
	private void OnClickAdv(GameObject sender){
		if(Manager.NetworkEventManager.IsConnectedToInternet()){
			Hashtable bannerAttr = new Hashtable();
			bannerAttr.Add("imgUrl",advBanner["imgUrl"]);
			Localization lz = Localization.instance;
			bannerAttr.Add("Title",lz.Get("txt_Loading"));
			bannerAttr.Add("OKButtonVisible","true");
			Definition bannerDef = new Definition(((int)PopupType.Banner).ToString());
			bannerDef.AttributeMap = bannerAttr;
			Manager.PopupManager.ShowPopup(OnClickBannerPopup, bannerDef);
		}else{
			Localization lz = Localization.instance;
			Hashtable bannerAttr = new Hashtable();
			bannerAttr.Add("PopupIcon","icon_caution");
			bannerAttr.Add("Title",lz.Get("txt_Warning"));
			bannerAttr.Add("Message",lz.Get("txt_NetworkErrorMsg"));
			bannerAttr.Add("OKButtonLabel",lz.Get(" "));
			bannerAttr.Add("CloseButtonVisible","False");
			bannerAttr.Add("CancelButtonVisible","False");
			Definition bannerDef = new Definition(((int)PopupType.Massage).ToString());
			bannerDef.AttributeMap = bannerAttr;
			Manager.PopupManager.ShowPopup(null, bannerDef);
		}
	}

	private void OnClickBannerPopup(PopupResponse response){
		switch(response){
		case PopupResponse.Confirm:
			Application.OpenURL((string)advBanner["url"]);
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
		}
	}
	
	IEnumerator WaitAndPlay(float seconds){
		yield return new WaitForSeconds(seconds);
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
	}
	
	private void Update(){
		// First Escape with no popup open shows the quit prompt; a second Escape while the flag is
		// set quits at once, and Escape with any popup open just closes the top one and clears the
		// flag.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(Manager.PopupManager.IsShowing){ 
				Manager.PopupManager.HideLastPopup();
				exitPopupShowed = false;
			}else{
				if(!exitPopupShowed){
					exitPopupShowed = true;
					Localization lz = Localization.instance;
					Hashtable attr = new Hashtable();
					attr.Add("Title"," ");
					attr.Add("Message",lz.Get("txt_QuitMessage"));
					attr.Add("OKButtonLabel"," ");
					attr.Add("CancelButtonLabel"," ");
					attr.Add("CloseButtonVisible","false");
					Definition def = new Definition(((int)PopupType.Massage).ToString());
					def.AttributeMap = attr;
					Manager.PopupManager.ShowPopup(PressExitPopup, def);
				}else{
					exitPopupShowed = true;
					Application.Quit();
				}
			}
		}
	}
	
	void PressExitPopup(PopupResponse response) {
		if(response == PopupResponse.Confirm){
			exitPopupShowed = true;
			Application.Quit();
		}else if(response == PopupResponse.Cancel){
			// Cancel re-arms the prompt; a Close response leaves the flag set, so the next Escape
			// quits directly.
			exitPopupShowed = false;
		}
	}

	public void OnAlertClosed(string option){
		Localization lz = Localization.instance;
		// Quits only when the chosen option equals the localized OK text.
		if(option.Equals(lz.Get("txt_OK")))
			Application.Quit();
	}
}
