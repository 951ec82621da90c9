using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// This is a main scrip which will be attached to claymore(UserProfile panel) object, and will do these thing follow below:
/// 1.Hero selection
/// 2.summon
/// 3.setup the look of panel
/// 4.setup hero in panel
/// </summary>
public class UserProfilePanel : MonoBehaviour 
{
	[SerializeField] private GameObject backButton;
	[SerializeField] private GameObject continueButton;
	[SerializeField] private GameObject leftButton;
	[SerializeField] private GameObject rightButton;
	[SerializeField] private GameObject resetButton;
	[SerializeField] private GameObject[] heroImages;
	[SerializeField] private UILabel heroDesc;
	[SerializeField] private UILabel heroInfo;
	[SerializeField] private UILabel heroNameLb;
	[SerializeField] private Vector3 HeroShowPos = new Vector3 (-226f, -254f, 30f);
	[SerializeField] private Vector3 HeroHidePos = new Vector3 (168f, -254f, 70f);
	[SerializeField] private UILabel[] statusText;

	private string[] heroImageName = {
		"select_thor", 
		"select_brynhidir",
		"select_fraya"
	};

	private List<TweenPosition> heroTweenPosition;
	private List<Vector3> heroPosition;
	
	private UserProfileManager userProfileMgr;

	private int selectHeroIndex;

	// playing Voice
	private AudioSource playingVO;

	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	public void Start() 
	{	
		userProfileMgr = Manager.UserProfileManager;

		// "Hero3" becomes "3", which gives index 2.
		selectHeroIndex		= int.Parse(userProfileMgr.GetSelectedHero().Substring(4)) - 1;

		if (heroImages != null) 
		{
			heroTweenPosition = new List<TweenPosition>();
			heroPosition = new List<Vector3>();
			for (int i=0; i<heroImages.Length; i++) 
			{			 	
			 	heroTweenPosition.Add(heroImages[i].GetComponent<TweenPosition>());
			 	// Tweens start disabled. The arrow handlers treat tween 0 being enabled as
			 	// "animation running".
			 	heroTweenPosition[i].enabled = false;
			 	// These are the initial positions, recorded as fixed slots that the images rotate
			 	// through.
			 	heroPosition.Add(heroImages[i].transform.localPosition);

			 	// Only the selected hero's FSM runs.
			 	heroImages[i].GetComponentInChildren<PlayMakerFSM>().enabled = (i == selectHeroIndex);
			}
		} 

		// set the first Hero status
		for (int i=0; i<heroImages.Length; i++) 
		{
			// Image i goes to slot (i - selected) mod 3, and the +3 keeps the value non-negative.
			// For example, with selected 2: image 2 goes to slot 0, image 0 to slot 1, and image 1
			// to slot 2. This assumes three heroes.
			int index = (i + 3 - selectHeroIndex) % 3;
			heroImages[i].transform.localPosition = heroPosition[index];
		}

		AddStatusValue(userProfileMgr.GetSelectedHero());

		SetupUserProfile(selectHeroIndex);

		// only send this once!! this thing persists through the entire app!!
		if(!Manager.UserProfileManager.ReceivedWelcomeGift)
		{
			// The flag is set before the gift is granted, so the gift is given once.
			Manager.UserProfileManager.ReceivedWelcomeGift = true;

			Manager.Audio.SoundControl.PlayCommonSFX (SoundControl.CommonSFX.Message);
			
			Localization loc = Localization.instance;

			// add the welcome gems
			Manager.UpgradeManager.Purchase (BuyUnit.Gems, - 10);

			// give the player 10 gems with a small welcome message
			Hashtable hash = new Hashtable();

			// Positions are given as "x, y" strings.
			hash.Add ("TitlePosition", "0, 100");
			hash.Add ("Title", loc.Get ("txt_StartGameTitle"));

			hash.Add ("MessagePosition", "0, -100");
			hash.Add ("Message", loc.Get ("txt_StartGameGift"));

			hash.Add ("Image", "icon_gem");
			hash.Add ("ImagePosition", "-50, 0");

			hash.Add ("ImageText", "X 10");
			hash.Add ("ImageTextPosition", "45, 0");

			hash.Add ("OKButtonLabel", " ");

			hash.Add ("CancelButtonVisible", "False");
			hash.Add ("CloseButtonVisible", "False");

			string id = ((int)PopupType.Massage).ToString();
			
			Definition def = new Definition(id);
			def.AttributeMap = hash;

			// With a null callback, the popup's response is not handled.
			Manager.PopupManager.ShowPopup(null, def);
		}
	}

	/// <summary>
	/// Generates the unity message.
	/// </summary>
	private void Update()
	{
		// Escape closes the top popup first. Only with no popup showing does it go back.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			PopupManager pm = Manager.PopupManager;
			
			if(pm.IsShowing)
			{
				pm.HideLastPopup();
			}
			else
			{	
				Manager.SceneManager.OnClickBack();
			}
		}
	}
	 
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public void OnEnable()
	{
		// Needs all five button objects assigned. Every enable adds these handlers.
		UIButtonEventDispatcher backButtonDispatcher = backButton.GetComponent<UIButtonEventDispatcher>();
		if (backButtonDispatcher != null)
		{
			backButtonDispatcher.ClickHandler += HandleBackButtonClick;
		}

		UIButtonEventDispatcher continueButtonDispatcher = continueButton.GetComponent<UIButtonEventDispatcher>();
		if (continueButtonDispatcher != null)
		{
			continueButtonDispatcher.ClickHandler += HandleContinueButtonClick;
		}
		
		UIButtonEventDispatcher leftButtonDispatcher = leftButton.GetComponent<UIButtonEventDispatcher>();
		if (leftButtonDispatcher != null)
		{
			leftButtonDispatcher.ClickHandler += OnClickArrowLeft;
		} 

		UIButtonEventDispatcher rightButtonDispatcher = rightButton.GetComponent<UIButtonEventDispatcher>();
		if (rightButtonDispatcher != null)
		{
			rightButtonDispatcher.ClickHandler += OnClickArrowRight;
		} 

		UIButtonEventDispatcher resetButtonDispatcher = resetButton.GetComponent<UIButtonEventDispatcher>();
		if (resetButtonDispatcher != null)
		{
			resetButtonDispatcher.ClickHandler += HandleResetButtonClick;
		}
	}

	/// <summary>
	/// Setups the user profile.
	/// </summary>
	/// <param name="summonIndex">Summon index.</param>
	public bool SetupUserProfile(int summonIndex)
	{
		// The selected hero is set first, so the profile and the status values below belong to the
		// new hero.
		selectHeroIndex			= summonIndex;
		string summonName		= ConvertIndexToHeroName(summonIndex);
		userProfileMgr.SetSelectedHero(summonName);
		UserProfile userProfile = userProfileMgr.GetSelectedProfile();

		// add status value
		AddStatusValue(summonName);

		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonName);

		heroNameLb.text = Localization.instance.Get(def.GetAttributeValue("name"));
		// The long description uses the "Description" key plus "_long".
		heroDesc.text	= Localization.instance.Get(def.GetAttributeValue("Description") + "_long");

		Debug.Log ("Hero Name:img_charName_" + summonName);

		heroInfo.text = Localization.instance.Get("txt_Level") + " " + userProfile.HeroLevel;
		
		// play Summon voice
		if (playingVO != null) 
			Destroy(playingVO.gameObject);

		playingVO = Manager.Audio.SoundControl.PlaySFX(summonIndex);

		return true;
	}

	/// <summary>
	/// Raises the localize event.
	/// </summary>
	/// <param name="loc">The location.</param>
	public void OnLocalize(Localization loc)
	{
		Debug.Log("OnLocalize called");
	}

	/// <summary>
	/// Adds the status value.
	/// </summary>
	/// <param name="heroKey">Hero key.</param>
	private void AddStatusValue(string heroKey)
	{
		// update hero status
		ArmyUnitConfiguration armyConfig = Manager.ArmyUnitConfig;
		Definition def = armyConfig.GetDefinitionByInternalKey(heroKey);

		int currHeroLevel = userProfileMgr.GetSelectedProfile().HeroLevel;

		// HeroLevel is 1-based: level 1 reads LevelArray[0]. Needs three status labels.
		ObjectLevelDefinition olDef = (ObjectLevelDefinition)def.LevelArray[currHeroLevel - 1];

		statusText[0].text = olDef.GetAttributeValue("maxLife");
		statusText[1].text = olDef.GetAttributeValue("attackDamage");
		statusText[2].text = olDef.GetAttributeValue("rangeAtkDamage");
	}

	/// <summary>
	/// Converts the index to hero name.
	/// </summary>
	/// <returns>The index to hero name.</returns>
	/// <param name="index">Index.</param>
	private string ConvertIndexToHeroName(int index)
	{
		// Pre-increment makes the name 1-based: 0 becomes "Hero1".
		return "Hero" + ++index;
	}

	/// <summary>
	/// Animates the hero sprite.
	/// </summary>
	private void AnimateHeroSprite()
	{
		for (int i=0; i<heroImages.Length; i++) 
		{
			// Same slot formula as in Start. Each tween starts from the image's current position.
			int index = (i + 3 - selectHeroIndex) % 3;

			heroTweenPosition[i].from = heroTweenPosition[i].transform.localPosition;
			heroTweenPosition[i].to = heroPosition[index];
			// Restarts the tween from its beginning.
			heroTweenPosition[i].Reset();
			heroTweenPosition[i].enabled = true;

			heroImages[i].GetComponentInChildren<PlayMakerFSM>().enabled = (i == selectHeroIndex);
		}
	}

	/// <summary>
	/// Raises the continue button click event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void HandleContinueButtonClick(object sender)
	{
		Manager.UserProfileManager.SetSelectedHero(ConvertIndexToHeroName(selectHeroIndex));
			
		Manager.SceneManager.OnClickContinue();	
		
	} // end HandleContinueButtonClick()
	
	/// <summary>
	/// Raises the back button click event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void HandleBackButtonClick(object sender)
	{
		Manager.SceneManager.OnClickBack();
		
	} // end HandleBackButtonClick()

	/// <summary>
	/// Raises the reset button click event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void HandleResetButtonClick(object sender)
	{
		Hashtable hash = new Hashtable();
		// The NGUI color tag turns the title red.
		hash.Add ("Title", "[FF0000]" + Localization.instance.Get("txt_Reset"));
		hash.Add ("Message", Localization.instance.Get("txt_RestoreProfileMsg"));
		hash.Add ("CloseButtonVisible", "False");
		hash.Add ("PopupIcon", "icon_caution");

		string id = ((int)PopupType.Massage).ToString();
		
		Definition def = new Definition(id);
		def.AttributeMap = hash;

		Manager.PopupManager.ShowPopup(PressResetMessage, def);
	} // end HandleResetButtonClick()


	/// <summary>
	/// Presses the reset message.
	/// </summary>
	/// <param name="response">The response.</param>
	public void PressResetMessage(PopupResponse response)
	{
		switch (response)
		{
			case PopupResponse.Confirm:
				// 1. restore current Profile to default
				userProfileMgr.RestoreDefaultProfile(ConvertIndexToHeroName(selectHeroIndex));

				// 2. reload current Profile
				userProfileMgr.GetSelectedProfile().ReloadUserProfile();

				// 3. re-setup current settings
				SetupUserProfile(selectHeroIndex);
				break;

			case PopupResponse.Cancel:
				 break;

			case PopupResponse.Close:
				 break;
		}
	}

	/// <summary>
	/// Raises the click arrow left event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnClickArrowLeft(GameObject sender)
	{
		// Tween 0 acts as the busy flag for all images, so clicks are ignored mid-animation.
		if (heroTweenPosition[0].enabled == true) 
		{
			return;	
		}

		selectHeroIndex --;
		// Wraps 0 to 2.
		selectHeroIndex = selectHeroIndex < 0 ? 2 : selectHeroIndex; 

		SetupUserProfile(selectHeroIndex);

		AnimateHeroSprite();
	}

	/// <summary>
	/// Raises the click arrow right event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnClickArrowRight(GameObject sender)
	{
		if (heroTweenPosition[0].enabled == true) 
		{
			return;	
		}

		selectHeroIndex ++;
		// Wraps 2 to 0.
		selectHeroIndex = selectHeroIndex > 2 ? 0 : selectHeroIndex; 

		SetupUserProfile(selectHeroIndex);

		AnimateHeroSprite();
	}

} // end class
