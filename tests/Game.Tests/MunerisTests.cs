/*
 * Tests M2Wrapper, the game's link to the Muneris class. They cover which scenes ask for banner
 * ads or check messages, takeovers on resume, credit messages and offers paying gems, actions
 * completed once, the title advert chosen from the cargo JSON, and the running total of paid
 * money. The constructor and Dispose both clear the static Muneris state (paid flag, cargo,
 * messages, offers), so no test starts or ends with another's data. Go clears the log, loads a
 * scene through SceneManager and counts three log lines.
 */
using System;
using UnityEngine;
using Xunit;

// Muneris through M2Wrapper: banners per scene, the takeover on resume, messages, offers, actions, the cargo's banners
// and the purchase callbacks (more apps and support: the Title and Options tests). The stand-in gives only a test's own.
public class MunerisTests : IDisposable
{
	/// <summary>
	/// The reset also runs before the test, in case state was left behind by a test in another
	/// class.
	/// </summary>
	public MunerisTests() { Dispose(); }

	public void Dispose()
	{
		Muneris.PurchasePaid = false;
		Muneris.Cargo = null;
		Muneris.Messages.Clear();
		Muneris.Offers.Clear();
	}

	/// <summary>
	/// Counts log lines equal to the given line, not lines that merely contain it.
	/// </summary>
	static int Logged(string line) { return Engine.Log.FindAll(l => l == line).Count; }

	// After going to a scene: banners asked for, banners closed, message checks.
	static int[] Go(Scene scene)
	{
		Engine.Log.Clear();
		Manager.SceneManager.LoadSceneWithLoadingScreen(scene);
		// The counts, in order, are: banners asked for (each logs a failed load), CloseAds calls,
		// and message checks that found no messages.
		return new[] { Logged("Error: Banner ad failed to load: no ads"), Logged("Muneris.CloseAds"), Logged(">>> Muneris: OnMessagesRecived : 0") };
	}

	static int Gems { get { return Manager.UserProfileManager.GetSelectedProfile().Gems; } }

	[Fact]
	public void MenusShowTheBannerAndCheckMessagesWhileBattlesCloseIt()
	{
		Game.Start();
		// Lobby asks for a banner and checks messages, Title closes ads and checks messages, and
		// PlayGame and Tutorial only close ads.
		Assert.Equal(new[] { 1, 0, 1 }, Go(Scene.Lobby));
		Assert.Equal(new[] { 0, 1, 1 }, Go(Scene.Title));
		Assert.Equal(new[] { 0, 1, 0 }, Go(Scene.PlayGame));
		Assert.Equal(new[] { 0, 1, 0 }, Go(Scene.Tutorial));
	}

	[Fact]
	public void ACreditMessageAddsItsGemsAndShowsAPopup()
	{
		Game.Start();
		Game.Load("Map", "MessagePopup");
		// A Text message adds no gems and shows no popup.
		Muneris.Messages.Add(new Muneris.Message(Muneris.MessageType.Text, "hello", 0));
		Go(Scene.Title);
		Assert.Equal(0, Gems);
		Assert.False(Manager.PopupManager.IsShowing);

		// A Credit of 50 adds 50 gems, saves "50" as GemTotal and shows a Massage popup.
		Muneris.Messages.Add(new Muneris.Message(Muneris.MessageType.Credit, "bonus", 50));
		Go(Scene.UserProfile);
		Assert.Equal(50, Gems);
		Assert.Equal("50", PlayerPrefs.GetString("GemTotal"));
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Massage));
	}

	[Fact]
	public void ResumingOnAMenuMayLoadTheTakeoverButNeverInBattle()
	{
		Game.Start();
		// Seed 1 fixes the random draws, so over 20 resumes on a menu some takeover loads are
		// tried and some are not.
		UnityEngine.Random.seed = 1;
		for (int i = 0; i < 20; i++) Manager.M2Wrapper.SendMessage("OnApplicationPause", false);
		Assert.InRange(Logged("Error: Takeover load has failed"), 1, 19);

		Game.Load("InGame");
		Engine.Log.Clear();
		// In InGame none of the 20 resumes tries a takeover.
		for (int i = 0; i < 20; i++) Manager.M2Wrapper.SendMessage("OnApplicationPause", false);
		Assert.Equal(0, Logged("Error: Takeover load has failed"));
	}

	[Fact]
	public void AnOfferPaysItsRewardOutsideBattleOnly()
	{
		Game.Start();
		Assert.False(Manager.M2Wrapper.HasOffers());
		Muneris.Offers.Add(new Muneris.Message(Muneris.MessageType.Credit, "offer", 30));
		Game.Load("Upgrade", "MessagePopup");
		// In Upgrade the offer is not paid and stays pending; in Map it pays its 30 gems, shows a
		// popup and is used up.
		Manager.M2Wrapper.ShowOffers();
		Assert.Equal(0, Gems);
		Assert.True(Manager.M2Wrapper.HasOffers());

		Game.Load("Map", "MessagePopup");
		Manager.M2Wrapper.ShowOffers();
		Assert.Equal(30, Gems);
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Massage));
		Assert.False(Manager.M2Wrapper.HasOffers());
	}

	[Fact]
	public void EachActionCompletesOnce()
	{
		Game.Start();
		Manager.M2Wrapper.CompleteAction("FinishedTutorial");
		// The repeat call logs nothing more, and the action's own PlayerPrefs key holds 1.
		Manager.M2Wrapper.CompleteAction("FinishedTutorial");
		Assert.Equal(1, Logged("Muneris.CompleteAction FinishedTutorial"));
		Assert.Equal(1, PlayerPrefs.GetInt("FinishedTutorial"));
	}

	[Fact]
	public void TheTitleShowsTheAdvertOnlyForACargoBannerWithBothUrls()
	{
		Game.Start();
		// Entry "a" has no imgUrl and is passed over; entry "b" has both urls, so advBt shows and
		// GetAdvBanner returns b's image url.
		Muneris.Cargo = "{\"advBanner\":{\"a\":{\"url\":\"u\"},\"b\":{\"url\":\"http://b\",\"imgUrl\":\"b.png\"}},\"other\":{}}";
		GameObject title = new GameObject("Title");
		title.AddComponent<TitleEventListener>();
		Assert.True(title.transform.Find("advBt").gameObject.activeSelf);
		Assert.Equal("b.png", Manager.M2Wrapper.GetAdvBanner()[M2Wrapper.KEY_BANNER_IMG_URL]);
	}

	[Fact]
	public void APaidPackageAddsItsPriceToWhatWasPaidBefore()
	{
		Game.Start();
		Game.Load("Upgrade", "MessagePopup");
		PlayerPrefs.SetString("PaidMoneyTotal", "4.99");
		Muneris.PurchasePaid = true;
		Manager.M2Wrapper.PurchasePackage("package1");
		Assert.Equal("10", PlayerPrefs.GetString("GemTotal"));
		// The package pays 10 gems and adds its price to the earlier 4.99, giving 5.98, a price of
		// 0.99; the float is compared to four decimals.
		Assert.Equal(5.98, float.Parse(PlayerPrefs.GetString("PaidMoneyTotal")), 4);
	}
}
