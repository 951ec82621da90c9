/*
 * These tests check the options in two ways: Panel builds the Options scene's OptionPanel by hand
 * and wires its buttons, step messages and sliders, and Popup opens the OptionPopup through
 * PopupManager. Settings are read back from PlayerPrefs, and music also from the Background Music
 * AudioSource. The panel applies each change as it is made, while the popup applies its sliders,
 * auto-login switch and language when it is closed. LanguageButtons builds one button per
 * GameLanguage; tapping one saves that language and reloads Options through Loading.
 */
using System.Collections.Generic;
using ixrinia.belrivik.Data;
using UnityEngine;
using Xunit;

// Options: the Options scene's OptionPanel, the OptionPopup and the language buttons.
public class OptionTests
{
	// The Options scene: its SoundControl and the OptionPanel, whose sliders report to it, whose buttons dispatch clicks
	// and whose volume step buttons send it their messages.
	static OptionPanel Panel()
	{
		Game.Load("Options");
		new GameObject("SoundControl").AddComponent<SoundControl>();
		GameObject go = new GameObject("OptionPanel");
		// The object stays inactive until every child is wired, because Unity runs Awake and
		// OnEnable of components on an inactive object only when it is activated.
		go.SetActive(false);
		OptionPanel panel = go.AddComponent<OptionPanel>();
		// Each named child gets a dispatcher and a BoxCollider, the collider being what Engine.Tap
		// hits. A name that Find does not find makes .gameObject throw.
		foreach (string b in new[] { "backButton", "tutorialButton", "csButton" }) go.transform.Find(b).gameObject.AddComponent<UIButtonEventDispatcher>().gameObject.AddComponent<BoxCollider>();
		foreach (string step in new[] { "SFXdecrease", "SFXincrease", "BGMdecrease", "BGMincrease" })
		{
			// Each step button sends its own name as the method to call on the panel object, so
			// SFXdecrease calls SFXdecrease on OptionPanel.
			UIButtonMessage message = new GameObject(step, typeof(BoxCollider)).AddComponent<UIButtonMessage>();
			message.transform.parent = go.transform;
			message.target = go;
			message.functionName = step;
		}
		foreach (string s in new[] { "sfx", "bgm" })
		{
			UISlider slider = Slider(panel, s + "Slider");
			// Six steps allow the values 0, 0.2, 0.4, 0.6, 0.8 and 1, which is the same 0.2 step
			// the decrease and increase buttons use.
			slider.functionName = s == "sfx" ? "OnSFXSliderChange" : "OnBGMSliderChange";
			slider.numberOfSteps = 6;
		}
		go.SetActive(true);
		Engine.Frame();
		return panel;
	}

	static UISlider Slider(Component owner, string path)
	{
		UISlider slider = owner.transform.Find(path).GetComponent<UISlider>();
		// Only an unset receiver is filled in, so an existing receiver is kept; the receiver gets
		// the slider's functionName call on each change.
		if (slider.eventReceiver == null) slider.eventReceiver = owner.gameObject;
		return slider;
	}

	/// <summary>
	/// Reads the live music volume, checked next to the saved BGMVolume.
	/// </summary>
	static float Music() { return GameObject.Find("Background Music").GetComponent<AudioSource>().volume; }

	// The OptionPopup opened through the PopupManager, as a scene's option button would.
	static OptionPopup Popup()
	{
		Game.Load("Options", "OptionPopup", "MessagePopup");
		new GameObject("SoundControl").AddComponent<SoundControl>();
		Engine.Frame();
		// The popup type goes in as the string of its enum number inside a Definition, and the
		// cast expects ShowPopup to return the OptionPopup it opened.
		OptionPopup popup = (OptionPopup)Manager.PopupManager.ShowPopup(null, new Definition(((int)PopupType.Option).ToString()));
		// Half a second lets the opening animation finish before any button is pressed.
		Engine.RunFor(0.5f);
		return popup;
	}

	[Fact]
	public void OptionPanelButtonsAndSlidersSaveTheVolumes()
	{
		Game.Start();
		Manager.UserProfileManager.SoundEffectVolume = 1f;
		Manager.UserProfileManager.BackgroundMusicVolume = 0.6f;
		OptionPanel panel = Panel();
		Assert.Equal(Manager.Version, panel.transform.Find("versionLabel").GetComponent<UILabel>().text);
		ProfileTests.Click(panel, "SFXdecrease");
		ProfileTests.Click(panel, "BGMincrease");
		// SFX 1 minus one step gives 0.8, and BGM 0.6 plus one step also gives 0.8; both are saved
		// at once. The third argument is the number of decimal places compared.
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("SFXVolume"), 3);
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("BGMVolume"), 3);
		Assert.Equal(0.8f, Music(), 3);
		ProfileTests.Click(panel, "SFXincrease");
		// Two increases from 0.8 end at 1, not 1.2: the volume stops at the top.
		ProfileTests.Click(panel, "SFXincrease");
		Assert.Equal(1f, PlayerPrefs.GetFloat("SFXVolume"), 3);
		// Setting sliderValue fires OnBGMSliderChange, which saves the value and applies it to the
		// music just as the step buttons do.
		Slider(panel, "bgmSlider").sliderValue = 0.2f;
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("BGMVolume"), 3);
		Assert.Equal(0.2f, Music(), 3);
		// The panel is switched off and on before the remaining buttons are tried, so they must
		// still work after a second activation.
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		ProfileTests.Click(panel, "csButton");
		// Customer support leaves exactly one entry in Engine.Log and loads no scene.
		Assert.Single(Engine.Log, "Muneris.ShowCustomerSupport");
		List<string> levels = Game.Levels();
		ProfileTests.Click(panel, "backButton");
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "Title" }, levels);
	}

	[Fact]
	public void OptionPanelTutorialActivatesItAndLoadsTheGame()
	{
		Game.Start();
		Manager.UserProfileManager.isPassedTutorial = true;
		OptionPanel panel = Panel();
		List<string> levels = Game.Levels();
		ProfileTests.Click(panel, "tutorialButton");
		// ActiveTutorial is already set at the click, before the load that ends in InGame.
		Assert.True(Manager.UserProfileManager.ActiveTutorial);
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "InGame" }, levels);
	}

	[Fact]
	public void OptionPopupAppliesItsSettingsWhenClosed()
	{
		Game.Start();
		OptionPopup popup = Popup();
		Slider(popup, "Window/sfx").sliderValue = 0.4f;
		Slider(popup, "Window/bgm").sliderValue = 0.2f;
		// A value of 0 turns auto-login off, and the thumb sprite shows its disabled look at once,
		// before the popup is closed.
		Slider(popup, "Window/autoLogin").sliderValue = 0f;
		popup.transform.Find("Window/language").GetComponent<UIPopupListAdv>().selection = "Japanese";
		Assert.Equal("bt_blue_frame_disable", popup.transform.Find("Window/autoLogin/thumb/Background").GetComponent<UISprite>().spriteName);
		// Closing is what saves all four settings. After the closing animation the popup is
		// destroyed, which Unity's overloaded == reports as null.
		ProfileTests.Click(popup, "Window/closeButton");
		Engine.RunFor(0.5f);
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("SFXVolume"), 3);
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("BGMVolume"), 3);
		Assert.Equal(0, PlayerPrefs.GetInt("AutoLogin"));
		Assert.Equal("Japanese", PlayerPrefs.GetString("GameLanguage"));
		Assert.True(popup == null);
		Assert.False(Manager.PopupManager.IsShowing);
	}

	[Fact]
	public void ClosingTheOptionPopupUntouchedKeepsTheSettings()
	{
		Game.Start();
		OptionPopup popup = Popup();
		ProfileTests.Click(popup, "Window/closeButton");
		// Left untouched, the popup saves the starting settings: auto-login on, zh_Hans and BGM
		// 0.5.
		Assert.Equal(1, PlayerPrefs.GetInt("AutoLogin"));
		Assert.Equal("zh_Hans", PlayerPrefs.GetString("GameLanguage"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("BGMVolume"), 3);
	}

	[Fact]
	public void OptionPopupResetRestoresTheSettingsAndClearsThePvPRecord()
	{
		Game.Start();
		UserProfileManager profiles = Manager.UserProfileManager;
		profiles.SoundEffectVolume = 0.2f;
		profiles.PVPAutoLogin = false;
		profiles.SavePVPRecord(PlayerWinLose.Win);
		profiles.SavePVPRecord(PlayerWinLose.Lose);
		OptionPopup popup = Popup();
		ProfileTests.Click(popup, "Window/resetButton");
		// Reset first asks in a message popup, and Answer presses its OK.
		ProfileTests.Answer("okButton");
		Assert.Equal(1f, PlayerPrefs.GetFloat("SFXVolume"), 3);
		Assert.Equal(1, PlayerPrefs.GetInt("AutoLogin"));
		// The popup's own SFX slider is moved back to 1 as well, not only the saved value.
		Assert.Equal(1f, Slider(popup, "Window/sfx").sliderValue, 3);
		// The PvP record is cleared to "0", and a later win counts up from there to "1".
		Assert.Equal("0", PlayerPrefs.GetString("PvpWin"));
		Assert.Equal(0, profiles.PVPRecordLose);
		profiles.SavePVPRecord(PlayerWinLose.Win);
		Assert.Equal("1", PlayerPrefs.GetString("PvpWin"));
	}

	[Fact]
	public void OptionPopupTutorialOpensOnlyAfterTheTutorialWasPassed()
	{
		Game.Start();
		OptionPopup popup = Popup();
		List<string> levels = Game.Levels();
		ProfileTests.Click(popup, "Window/tutorialButton");
		Engine.RunFor(2);
		// Before the tutorial is passed the button loads nothing.
		Assert.Empty(levels);
		Manager.UserProfileManager.isPassedTutorial = true;
		// A new popup is opened after isPassedTutorial is set. Only the last two entries are
		// compared, leaving aside anything else the list has gained.
		ProfileTests.Click(Popup(), "Window/tutorialButton");
		Engine.RunFor(2);
		Assert.Equal(new[] { "Loading", "Tutorial" }, levels.GetRange(levels.Count - 2, 2));
	}

	// The Options scene's language buttons, one per GameLanguage, each with its collider and label.
	static UIButtonEventDispatcher[] LanguageButtons()
	{
		GameObject go = new GameObject("LanguageButtons");
		go.SetActive(false);
		LanguageButtonControl control = go.AddComponent<LanguageButtonControl>();
		// There is one button per GameLanguage value, indexed by the enum's number, so
		// buttons[(int)GameLanguage.German] is the German button.
		UIButtonEventDispatcher[] buttons = new UIButtonEventDispatcher[System.Enum.GetValues(typeof(GameLanguage)).Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = new GameObject("Language" + i, typeof(BoxCollider)).AddComponent<UIButtonEventDispatcher>();
			buttons[i].transform.parent = go.transform;
			// Each button gets a child UILabel, the label that the control fills with the language
			// name and font.
			new GameObject("Label").AddComponent<UILabel>().transform.parent = buttons[i].transform;
		}
		// The array is set while the object is inactive, so the control already has it when it
		// activates at SetActive(true).
		UpgradeTests.Set(control, "langButtonDispatchers", buttons);
		go.SetActive(true);
		return buttons;
	}

	[Fact]
	public void LanguageButtonsShowEachLanguageAndSwitchTheGameToOne()
	{
		Game.Start();
		Game.Load("Options");
		UIButtonEventDispatcher[] buttons = LanguageButtons();
		UILabel japanese = buttons[1].GetComponentInChildren<UILabel>();
		Assert.Equal("日本語", japanese.text);
		Assert.Equal(((GameObject)Resources.Load("Fonts/Japanese/ThorTxt_Small_en", typeof(GameObject))).GetComponent<UIFont>(), japanese.font);
		Assert.Equal("Deutsch", buttons[(int)GameLanguage.German].GetComponentInChildren<UILabel>().text);
		// Spanish has a button, but it is hidden.
		Assert.False(buttons[(int)GameLanguage.Spanish].gameObject.activeSelf);
		List<string> levels = Game.Levels();
		// Tapping buttons[3] loads nothing, unlike the Korean, French and German buttons below.
		Engine.Tap(buttons[3].gameObject);
		Engine.RunFor(2);
		Assert.Empty(levels);
		foreach (GameLanguage language in new[] { GameLanguage.Korean, GameLanguage.French, GameLanguage.German })
		{
			// A new set of buttons is built each round. Every tap saves the language, switches
			// Localization and then reloads Options through Loading.
			Engine.Tap(LanguageButtons()[(int)language].gameObject);
			Assert.Equal(language.ToString(), PlayerPrefs.GetString("GameLanguage"));
			Assert.Equal(language.ToString(), Localization.instance.currentLanguage);
			Engine.RunFor(2);
			Assert.Equal(new[] { "Loading", "Options" }, levels);
			// Clearing the list lets the next round compare only its own loads.
			levels.Clear();
		}
	}
}
