using UnityEngine;
using Xunit;

// Localisation: the first-run language from the device, and UIEnhancedLocalize on OnLocalize.
public class LocalizationTests
{
	static T View<T>(string path) where T : Component { return ((GameObject)Resources.Load(path, typeof(GameObject))).GetComponent<T>(); }

	[Fact]
	public void FirstRunTakesTheDeviceLanguageAndARestartKeepsIt()
	{
		Game.Start();
		Assert.Equal("zh_Hans", PlayerPrefs.GetString("GameLanguage"));
		Assert.Equal("zh_Hans", Localization.instance.currentLanguage);
		Game.Start(restart: true);
		Assert.DoesNotContain("UserProfileManager Awake DO NOT HAS KEY_LANGUAGE", Engine.Log);
		Assert.Equal("重置", Localization.instance.Get("txt_Reset"));
	}

	[Fact]
	public void EnhancedLocalizeSwapsTextFontAtlasAndSpriteWithTheLanguage()
	{
		Game.Start();
		UILabel label = new GameObject("Label").AddComponent<UILabel>();
		label.text = "txt_Reset";
		label.font = new GameObject("ThorTxt_Small_en").AddComponent<UIFont>();
		label.gameObject.AddComponent<UIEnhancedLocalize>().lblSize = new[] { 1, 1, 1, 2 };
		UISprite sprite = new GameObject("Title").AddComponent<UISprite>();
		UIEnhancedLocalize image = sprite.gameObject.AddComponent<UIEnhancedLocalize>();
		image.atlasKey = "ats_Title";
		image.imageKey = "img_Title";
		Engine.Frame();
		Assert.Equal("重置", label.text);
		Assert.Equal(View<UIFont>("Fonts/zh_Hans/ThorTxt_Small_en"), label.font);
		Assert.Equal(2f, label.transform.localScale.x);
		Assert.Equal("title_cn", sprite.spriteName);
		Assert.Equal(View<UIAtlas>("Atlas/zh_Hans/Title"), sprite.atlas);
		Localization.instance.currentLanguage = "English";
		Assert.Equal("Reset", label.text);
		Assert.Equal(View<UIFont>("Fonts/English/ThorTxt_Small_en"), label.font);
		Assert.Equal(1f, label.transform.localScale.x);
		Assert.Equal("title_en", sprite.spriteName);
		Assert.Equal(View<UIAtlas>("Atlas/English/Title"), sprite.atlas);
	}
}
