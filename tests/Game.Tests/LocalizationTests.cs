/*
 * Checks three things about language. The first start stores a language in PlayerPrefs under
 * GameLanguage, and a restart keeps it. UIEnhancedLocalize components swap a label's text, font
 * and scale and a sprite's name and atlas when Localization.instance.currentLanguage changes. A
 * walk through the menus, a battle and the Lobby in five languages never leaves a raw "txt_" key
 * on a label. Each test starts with Game.Start, and Dispose resets the services afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Localisation: the first-run language from the device, UIEnhancedLocalize on OnLocalize, and screens showing texts, not keys.
public class LocalizationTests : System.IDisposable
{
	// The Lobby leaves no Facebook handler nor Photon client behind.
	public void Dispose() { Game.FreshServices(); }

	/// <summary>
	/// Loads the GameObject at a Resources path and returns its T component, which the assertions
	/// use as the object the localiser should have put in place.
	/// </summary>
	static T View<T>(string path) where T : Component { return ((GameObject)Resources.Load(path, typeof(GameObject))).GetComponent<T>(); }

	[Fact]
	public void FirstRunTakesTheDeviceLanguageAndARestartKeepsIt()
	{
		// On this first start the language saved in PlayerPrefs and the current language are both
		// zh_Hans.
		Game.Start();
		Assert.Equal("zh_Hans", PlayerPrefs.GetString("GameLanguage"));
		Assert.Equal("zh_Hans", Localization.instance.currentLanguage);
		// The restart must find the saved GameLanguage key, so the missing-key log line never
		// appears, and txt_Reset still resolves to its Chinese text.
		Game.Start(restart: true);
		Assert.DoesNotContain("UserProfileManager Awake DO NOT HAS KEY_LANGUAGE", Engine.Log);
		Assert.Equal("重置", Localization.instance.Get("txt_Reset"));
	}

	[Fact]
	public void EnhancedLocalizeSwapsTextFontAtlasAndSpriteWithTheLanguage()
	{
		Game.Start();
		UILabel label = new GameObject("Label").AddComponent<UILabel>();
		// The label starts out holding the key itself, and the localiser replaces it with the
		// translated text.
		label.text = "txt_Reset";
		// The font is named like the assets under Fonts/<language>/, and the assertions expect the
		// font of that same name from the current language's folder.
		label.font = new GameObject("ThorTxt_Small_en").AddComponent<UIFont>();
		// lblSize holds one scale per language; the checks below show zh_Hans giving 2 and English
		// giving 1 for the label's x scale.
		label.gameObject.AddComponent<UIEnhancedLocalize>().lblSize = new[] { 1, 1, 1, 2 };
		UISprite sprite = new GameObject("Title").AddComponent<UISprite>();
		UIEnhancedLocalize image = sprite.gameObject.AddComponent<UIEnhancedLocalize>();
		image.atlasKey = "ats_Title";
		image.imageKey = "img_Title";
		// One frame lets both components apply the zh_Hans text, font, scale, sprite and atlas.
		Engine.Frame();
		Assert.Equal("重置", label.text);
		Assert.Equal(View<UIFont>("Fonts/zh_Hans/ThorTxt_Small_en"), label.font);
		Assert.Equal(2f, label.transform.localScale.x);
		Assert.Equal("title_cn", sprite.spriteName);
		Assert.Equal(View<UIAtlas>("Atlas/zh_Hans/Title"), sprite.atlas);
		// No frame runs after this setter, so the English values asserted next must be applied by
		// the language change itself.
		Localization.instance.currentLanguage = "English";
		Assert.Equal("Reset", label.text);
		Assert.Equal(View<UIFont>("Fonts/English/ThorTxt_Small_en"), label.font);
		Assert.Equal(1f, label.transform.localScale.x);
		Assert.Equal("title_en", sprite.spriteName);
		Assert.Equal(View<UIAtlas>("Atlas/English/Title"), sprite.atlas);
	}

	// The game in a language goes from the Title through Profile, Map, Upgrade, a won battle and its result to
	// the Lobby; no label on the way shows a key.
	[Theory]
	[InlineData("English")]
	[InlineData("Japanese")]
	[InlineData("Korean")]
	[InlineData("French")]
	[InlineData("German")]
	public void NoScreenShowsAKey(string language)
	{
		Game.Start();
		Localization.instance.currentLanguage = language;
		List<string> shown = new List<string>();
		// Look advances the engine, then records the text of every UILabel present; a null text is
		// stored as empty so the final Contains check cannot throw.
		void Look(float seconds)
		{
			Engine.RunFor(seconds);
			foreach (UILabel label in Object.FindObjectsOfType(typeof(UILabel))) shown.Add(label.text ?? "");
		}

		Game.Load("Title", "MessagePopup");
		new GameObject("Title").AddComponent<TitleEventListener>();
		// Escape on the title raises the quit question, so that popup's labels are captured as
		// well.
		Engine.PressKey(KeyCode.Escape);
		Look(1f);

		Game.Load("Profile", "MessagePopup");
		new GameObject("SoundControl").AddComponent<SoundControl>();
		GameObject profile = new GameObject("UserProfilePanel");
		// The panel stays inactive until its statusText field holds three labels, so it wakes with
		// them in place.
		profile.SetActive(false);
		UpgradeTests.Set(profile.AddComponent<UserProfilePanel>(), "statusText", new[] { 0, 1, 2 }.Select(i => new GameObject("status" + i).AddComponent<UILabel>()).ToArray());
		profile.SetActive(true);
		Look(1f);

		Game.Load("Map", "MessagePopup", "BannerPopup", "DailyRewardPopup");
		GameObject map = new GameObject("MapPanel");
		map.SetActive(false);
		MapPanel panel = map.AddComponent<MapPanel>();
		panel.pointPrefabs = UpgradeTests.View("Prefabs/Map/MapPoint");
		panel.linePrefabs = UpgradeTests.View("Prefabs/Map/MapLine");
		Transform freeCoins = new GameObject("FreeCoinsButton", typeof(BoxCollider)).transform, background = new GameObject("Background").transform;
		freeCoins.parent = map.transform;
		background.parent = freeCoins;
		// The panel's freeCoinsBtn child is moved under FreeCoinsButton/Background, the same
		// layout MenuJobsTests.MapScene builds.
		map.transform.Find("freeCoinsBtn").parent = background;
		map.SetActive(true);
		Look(3f);

		UpgradeTests.Scene("Upgrade");
		UpgradeTests.Panel();
		UITabHost tabs = UpgradeTests.Tabs(typeof(UpgradeHero), typeof(UpgradeCreature), typeof(UpgradeSupport), typeof(UpgradeItem));
		// Each tab is tapped in turn and given half a second, so every upgrade page's labels are
		// captured.
		foreach (UITab tab in tabs.GetComponentsInChildren<UITab>(true))
		{
			Engine.Tap(tab.gameObject);
			Look(0.5f);
		}

		// With the tutorial marked passed, the battle runs as a normal game; the lethal damage to
		// U01 wins it and eight seconds leave room for the result popup.
		Manager.UserProfileManager.isPassedTutorial = true;
		InGame.Load("ResultPopup");
		Look(1f);
		InGame.Unit("Unit/Enemy/U01").DealDamage(100000f);
		Look(8f);

		Game.Load("Lobby", "LobbyPopup", "MessagePopup");
		Object.Instantiate(Resources.Load("Scenes/Lobby", typeof(GameObject)));
		Look(1f);
		Assert.DoesNotContain(shown, text => text.Contains("txt_"));
	}
}
