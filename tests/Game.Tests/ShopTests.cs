/*
 * Opens the shop and transfer popups and the upgrade panel, taps their buttons, and checks what
 * reaches the selected profile and PlayerPrefs. Scene sets the starting balances, Show opens a
 * popup, Package finds a button by its label text, and Click taps it. Says then checks which
 * localized message the message popup shows. Purchase flags, offers and the store setting are
 * static, so tests set them in try and reset them in finally.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The shop (gem packages bought through the billing stand-in, free coins from an offer), the transfer of gems into coins, and Amazon shopping.
public class ShopTests
{
	/// <summary>
	/// Game.Start comes first, so the coins and gems set here become the known starting balances
	/// for every test.
	/// </summary>
	static UserProfile Scene(int coins, int gems, string level = "Upgrade")
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.Coins = coins;
		profile.Gems = gems;
		UpgradeTests.Scene(level, "LoadingPopup");
		return profile;
	}

	static PopupController Show(PopupType type)
	{
		Manager.PopupManager.ShowPopup(type, null, null, null);
		Engine.RunFor(0.5f);
		return Manager.PopupManager.GetPopupByType(type);
	}

	static void Click(Component c)
	{
		Engine.Tap(c.gameObject);
		Engine.RunFor(0.5f);
	}

	static bool Says(PopupType type, string key)
	{
		PopupController popup = Manager.PopupManager.GetPopupByType(type);
		return popup != null && popup.GetComponentsInChildren<UILabel>().Any(l => l.text == Localization.instance.Get(key));
	}

	// The package whose labels show this text.
	static T Package<T>(PopupController popup, string label) where T : Component
	{
		// First throws when no component of type T has a label with this text, so a changed
		// package list fails the test here.
		return popup.GetComponentsInChildren<T>().First(p => p.GetComponentsInChildren<UILabel>().Any(l => l.text == label));
	}

	[Fact]
	public void AShopPackageIsCreditedOnlyWhenPaid()
	{
		UserProfile profile = Scene(0, 3);
		PopupController shop = Show(PopupType.Shop);
		Assert.Equal(new[] { "10", "55", "120", "250", "650", "1400" }, shop.GetComponentsInChildren<ShopPackage>().Select(p => p.transform.Find("quantityLabel").GetComponent<UILabel>().text));
		Manager.CurrentStore = Manager.Store.Google.ToString();
		// The purchase is not paid and the store is no longer Others, so tapping the 10 package
		// must leave the 3 gems and record no money.
		try { Click(Package<ShopPackage>(shop, "10")); }
		finally { Manager.CurrentStore = Manager.Store.Others.ToString(); }
		Assert.Equal(3, profile.Gems);
		Assert.Null(PlayerPrefs.GetString("PaidMoneyTotal", null));
		Assert.True(Says(PopupType.Massage, "txt_IAPFailedTitle"));
		// The failure message is closed and given time to go, so the next Says can only find the
		// success message.
		Manager.PopupManager.HideLastPopup();
		Engine.RunFor(0.5f);

		Muneris.PurchasePaid = true;
		try { Click(Package<ShopPackage>(shop, "55")); }
		finally { Muneris.PurchasePaid = false; }
		// The 55 package is paid for, so 3 + 55 gives 58 in PlayerPrefs and on the profile, and
		// its price goes into PaidMoneyTotal.
		Assert.Equal("58", PlayerPrefs.GetString("GemTotal"));
		Assert.Equal(58, profile.Gems);
		Assert.Equal(4.99f, float.Parse(PlayerPrefs.GetString("PaidMoneyTotal")));
		Assert.True(Says(PopupType.Massage, "txt_IAPSuccessTitle"));
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.Loading));
	}

	[Fact]
	public void TheFreeCoinsButtonCreditsAnOffer()
	{
		UserProfile profile = Scene(0, 3, "Map");
		// A credit offer of 30 is queued, and the FreeCoins button credits it as gems: 3 + 30 =
		// 33.
		Muneris.Offers.Add(new Muneris.Message(Muneris.MessageType.Credit, "offer", 30));
		try { Click(Show(PopupType.Shop).transform.Find("Window/FreeCoins")); }
		finally { Muneris.Offers.Clear(); }
		Assert.Equal(33, profile.Gems);
		Assert.True(Says(PopupType.Massage, "txt_IAPSuccessTitle"));
	}

	[Fact]
	public void ATransferTurnsGemsIntoCoins()
	{
		UserProfile profile = Scene(20, 60);
		PopupController transfer = Show(PopupType.Transfer);
		// The 6000 package takes 50 of the 60 gems, leaving 10, and adds 6000 to the 20 coins,
		// giving 6020.
		Click(Package<TransferPackage>(transfer, "6000"));
		Assert.Equal("10", PlayerPrefs.GetString("GemTotal"));
		Assert.Equal("6020", PlayerPrefs.GetString("Hero1_CoinTotal"));
		Assert.Equal(6020, profile.Coins);
	}

	[Fact]
	public void ATransferShortOfGemsIsRefusedAndOffersTheShop()
	{
		UserProfile profile = Scene(20, 60);
		PopupController transfer = Show(PopupType.Transfer);
		// 60 gems are too few for the 13000 package, so both balances stay unchanged, and the
		// refusal's confirm button opens the shop.
		Click(Package<TransferPackage>(transfer, "13000"));
		Assert.Equal(60, profile.Gems);
		Assert.Equal(20, profile.Coins);
		Assert.True(Says(PopupType.Massage, "txt_NotEnoughGemsTitle"));
		Click(Manager.PopupManager.GetPopupByType(PopupType.Massage).GetComponentInChildren<PopupConfirm>());
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Shop));
	}

	[Fact]
	public void TheTransfersGetGemsButtonClosesItAndOpensTheShop()
	{
		Scene(20, 60);
		PopupController transfer = Show(PopupType.Transfer);
		Click(transfer.transform.Find("Window/getGemsButton"));
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.Transfer));
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Shop));
	}

	[Fact]
	public void AmazonShoppingCreditsGemsOnlyForAPurchaseItDelivers()
	{
		UserProfile profile = Scene(0, 3);
		// The handler is static, so it is cleared to stop one left from an earlier test from
		// answering this purchase.
		AmazonShoppingManager.PurchaseResponseHandler = null;
		UpgradePanel panel = UpgradeTests.Panel();
		Engine.Frame();
		Muneris.Cargo = "{\"amazonShopping\":{\"exchangeRate\":2}}";
		try
		{
			Engine.Tap(panel.transform.Find("amazonButton").gameObject);
			// The tap alone credits nothing. Gems change only when a response is delivered to a
			// shopping manager, here turning 3 into 13 with an exchange rate of 2 in the cargo.
			Assert.Equal(3, profile.Gems);
			new GameObject("AmazonShoppingManager").AddComponent<AmazonShoppingManager>().OnPurchaseResponse("100,25");
		}
		finally { Muneris.Cargo = null; }
		Assert.Equal("13", PlayerPrefs.GetString("GemTotal"));
		Assert.Equal(13, profile.Gems);
		Assert.True(Says(PopupType.Massage, "txt_IAPSuccessTitle"));
	}
}
