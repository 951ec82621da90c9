/*
 * Drives the menu scenes: Title, the openings, Map, daily and one-off rewards, unlock notices,
 * dungeon popups and popup captions. Each test builds a scene's component the way the scene would,
 * taps its buttons and runs the engine. It then checks the loaded levels, log lines, PlayerPrefs
 * and the selected profile. Start resets the game, keeps the list of loaded level names and gives
 * every newly loaded level a SoundControl; every test calls it, directly or through Title, Opening
 * or Map, before building its scene. Scene, Hold and Field fill private fields through reflection
 * before the component wakes. Dispose fails any test whose log mentions an exception.
 */
using System;
using System.Reflection;
using ixrinia.belrivik.Data;
using UnityEngine;
using Xunit;

public class MenuJobsTests : IDisposable
{
	// No job may end with an exception that the engine caught and logged.
	public void Dispose()
	{
		// xUnit disposes the class after each test, so this check runs once per test on everything
		// that test logged.
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	// Builds a scene object holding T as the scene would: each named button field holds a UIButtonEventDispatcher
	// before the object wakes, and wire sets what else the scene holds.
	static T Scene<T>(Action<T> wire, params string[] buttons) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The object stays inactive while the component is added and its fields are filled;
		// activating it afterwards makes the component wake with its buttons and wiring already
		// set.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		// Every named button gets a child with a UIButtonEventDispatcher and a BoxCollider, so
		// Engine.Tap on it reaches the component's handler.
		foreach (string button in buttons) Hold(c, button, typeof(UIButtonEventDispatcher), typeof(BoxCollider));
		if (wire != null) wire(c);
		go.SetActive(true);
		return c;
	}

	static FieldInfo Field(object owner, string field)
	{
		// Finds public or private instance fields on the component's runtime type; GetField
		// returns null when no field has that name, and the caller then throws.
		return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	// A child object with these components in the owner's field (the object, or its component of the field's type).
	static GameObject Hold(Component owner, string field, params Type[] kinds)
	{
		// The child is named after the field, so later code and tests can find it by that name
		// under the owner.
		GameObject go = new GameObject(field, kinds);
		go.transform.parent = owner.transform;
		FieldInfo f = Field(owner, field);
		// A GameObject field gets the child itself; any other field gets the child's component of
		// the field's type, which is null if none of kinds provides it.
		f.SetValue(owner, f.FieldType == typeof(GameObject) ? go : (object)go.GetComponent(f.FieldType));
		return go;
	}

	static GameObject Get(Component owner, string field)
	{
		object v = Field(owner, field).GetValue(owner);
		// Accepts a field holding either a GameObject or a component and returns the GameObject in
		// both cases.
		return v as GameObject ?? ((Component)v).gameObject;
	}

	static void Click(Component owner, string field)
	{
		Engine.Tap(Get(owner, field).gameObject);
	}

	/// <summary>
	/// Level names loaded since the last Start, in load order; it is replaced on every Start.
	/// </summary>
	static System.Collections.Generic.List<string> loaded;

	// Each scene holds its SoundControl.
	static void Start()
	{
		Game.Start();
		loaded = Game.Levels();
		// Scenes load without their SoundControl, so each loaded level gets a new one.
		Engine.LevelLoaded += level => new GameObject("SoundControl").AddComponent<SoundControl>();
	}

	static void Press<TButton>(PopupType type) where TButton : Component
	{
		// Taps the first TButton (confirm, cancel or close) inside the showing popup of that type,
		// then runs a second so the popup can react and close.
		Engine.Tap(Manager.PopupManager.GetPopupByType(type).GetComponentInChildren<TButton>().gameObject);
		Engine.RunFor(1);
	}

	// The title scene, with the cargo that Muneris hands on when the title asks for its advert banners.
	static TitleEventListener Title(string cargo = null)
	{
		Start();
		Game.Load("Title", "MessagePopup", "BannerPopup");
		// The cargo is only set while the listener is created and is cleared straight after. With
		// no cargo, advBt ends up inactive, as the next test checks, and later steps see no
		// leftover cargo.
		Muneris.Cargo = cargo;
		TitleEventListener title = Scene<TitleEventListener>(null, "startBt", "optionBt", "moregameBt", "likeBt", "privacyBt", "advBt");
		Muneris.Cargo = null;
		// One frame lets the listener's Start run before the test taps anything.
		Engine.Frame();
		return title;
	}

	[Fact]
	public void TitleStartGoesToProfileThroughLoading()
	{
		TitleEventListener title = Title();
		Click(title, "startBt");
		Engine.RunFor(3);
		// Three seconds after Start is tapped, the levels Title, Loading and Profile have loaded
		// in that order.
		Assert.Equal(new[] { "Title", "Loading", "Profile" }, loaded);
	}

	[Fact]
	public void TitleButtonsOpenOptionsAndTheLinksAndTheAdvertIsHiddenWithoutCargo()
	{
		TitleEventListener title = Title();
		Assert.False(Get(title, "advBt").activeSelf);
		Click(title, "likeBt");
		Click(title, "privacyBt");
		Click(title, "moregameBt");
		// Like and privacy each open one http link; more games calls Muneris.ShowMoreApps instead
		// of opening a link.
		Assert.Equal(2, Engine.Log.FindAll(l => l.StartsWith("Application.OpenURL http")).Count);
		Assert.Contains("Muneris.ShowMoreApps", Engine.Log);
		Click(title, "optionBt");
		Engine.RunFor(3);
		Assert.Equal("Options", Application.loadedLevelName);
	}

	[Fact]
	public void TitleAdvertFromTheCargoOpensItsBannerAndConfirmOpensItsUrl()
	{
		// The single banner entry has both url and imgUrl, which is what makes the title show
		// advBt.
		TitleEventListener title = Title("{\"advBanner\":{\"1\":{\"url\":\"http://ad.example/go\",\"imgUrl\":\"http://ad.example/img.png\"}}}");
		Click(title, "advBt");
		Engine.RunFor(1);
		// Confirming the banner popup opens the banner's url and leaves no popup showing.
		Press<PopupConfirm>(PopupType.Banner);
		Assert.Contains("Application.OpenURL http://ad.example/go", Engine.Log);
		Assert.False(Manager.PopupManager.IsShowing);
	}

	[Fact]
	public void TitleEscapeAsksBeforeQuittingAndCancelKeepsTheGame()
	{
		Title();
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(1);
		// The first Escape raises the quit question in a Massage popup; cancelling closes it
		// without quitting.
		Press<PopupCancel>(PopupType.Massage);
		Assert.False(Manager.PopupManager.IsShowing);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(1);
		Assert.DoesNotContain("Application.Quit", Engine.Log);
		// The second Escape raises the question again, and only the confirm calls
		// Application.Quit.
		Press<PopupConfirm>(PopupType.Massage);
		Assert.Contains("Application.Quit", Engine.Log);
	}

	static GameObject Opening(string level)
	{
		Start();
		Game.Load(level);
		Engine.Frame();
		GameObject opening = new GameObject("Opening");
		opening.AddComponent<Animation>();
		opening.AddComponent<OpeningEventListener>();
		// The mode is set to PVP so that a test can see leaving the opening switch it to PVE.
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
		return opening;
	}

	[Fact]
	public void OpeningEndStartsTheFirstBattleInPve()
	{
		GameObject opening = Opening("OP_garfield");
		// AnimationEnd is the message sent when the opening ends; without the tutorial passed it
		// loads InGame, sets WatchedOpening to 1 and switches the mode to PVE.
		opening.SendMessage("AnimationEnd");
		Engine.RunFor(3);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("WatchedOpening"));
		Assert.Equal(GamePlayMode.PVE, Manager.UserProfileManager.GetSelectedProfile().GameMode);
	}

	[Fact]
	public void OpeningSkipsOnEscapeOnlyOnceAllowedAndAfterTheTutorialEndsOnTheProfiles()
	{
		GameObject opening = Opening("OP_odie");
		// Escape does nothing before EnableSkip, so the opening level stays loaded.
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(3);
		Assert.Equal("OP_odie", Application.loadedLevelName);
		opening.SendMessage("EnableSkip");
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(3);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("WatchedOpening"));

		opening = Opening("OP_nermal");
		// After Start has reset the game, a passed tutorial sends the ending to Profile and leaves
		// WatchedOpening at 0.
		Manager.UserProfileManager.isPassedTutorial = true;
		opening.SendMessage("AnimationEnd");
		Engine.RunFor(3);
		Assert.Equal("Profile", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("WatchedOpening"));

		opening = Opening("OP_garfield");
		Manager.UserProfileManager.isPassedTutorial = true;
		// A skip with the tutorial passed also goes to Profile rather than into a battle.
		opening.SendMessage("EnableSkip");
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(3);
		Assert.Equal("Profile", Application.loadedLevelName);
	}

	// A message or lobby popup whose definition gives its buttons captions and shows them keeps the captions.
	[Fact]
	public void PopupButtonsShownWithTheirCaptionsKeepThem()
	{
		Start();
		Game.Load("Title", "MessagePopup", "LobbyPopup");
		foreach (PopupType type in new[] { PopupType.Massage, PopupType.Lobby })
		{
			// The definition's id is the popup type's number as a string, which is how ShowPopup
			// picks which popup to show.
			Definition def = new Definition(((int)type).ToString());
			def.AttributeMap = new System.Collections.Hashtable { { "OKButtonLabel", "Yes" }, { "OKButtonVisible", "True" }, { "CancelButtonLabel", "No" }, { "CancelButtonVisible", "True" } };
			PopupController popup = Manager.PopupManager.ShowPopup(null, def);
			// The captions are read back from the popup's private label fields right after
			// ShowPopup, before any frame runs.
			Assert.Equal("Yes", ((UILabel)Field(popup, "okButtonLabel").GetValue(popup)).text);
			Assert.Equal("No", ((UILabel)Field(popup, "cancelButtonLabel").GetValue(popup)).text);
			// A second passes before the next popup type is shown.
			Engine.RunFor(1);
		}
	}

	static MapPanel Map(Action<UserProfile> progress)
	{
		Start();
		// Progress is written into the selected profile before the map is built, so MapPanel sees
		// it when it wakes.
		progress(Manager.UserProfileManager.GetSelectedProfile());
		return MapScene();
	}

	internal static MapPanel MapScene()
	{
		Game.Load("Map", "MessagePopup", "BannerPopup", "DailyRewardPopup");
		return Scene<MapPanel>(map =>
		{
			// The map points and the lines between them are instantiated from these prefabs.
			map.pointPrefabs = (GameObject)Resources.Load("Prefabs/Map/MapPoint", typeof(GameObject));
			map.linePrefabs = (GameObject)Resources.Load("Prefabs/Map/MapLine", typeof(GameObject));
			// The layout is FreeCoinsButton (with a BoxCollider) > Background > freeCoinsBtn (a
			// UISprite); the free-coins test reads both the sprite and the collider.
			Transform button = new GameObject("FreeCoinsButton", typeof(BoxCollider)).transform, background = new GameObject("Background").transform;
			button.parent = map.transform;
			background.parent = button;
			Hold(map, "freeCoinsBtn", typeof(UISprite)).transform.parent = background;
		}, "rewardButton", "backBtn", "continueBtn");
	}

	[Fact]
	public void MapDrawsTheReachedStagesAndABonusPointGoesToTheLoadout()
	{
		MapPanel map = Map(p => p.LevelProgress[1] = 3);
		Engine.RunFor(3);
		Transform points = map.pointGroup.transform;
		// With dungeon 1 at stage 3, four points are drawn in child order: stages 1 and 2, a point
		// with no number, then stage 3.
		Assert.Equal(new[] { "MapPoint-1", "MapPoint-2", "MapPoint-", "MapPoint-3" }, Array.ConvertAll(points.GetComponentsInChildren<MapPoint>(), p => p.name));
		// Tapping the unnumbered third point sets the profile's dungeon to -10 and MPLevel to 2,
		// then loads SelectMenu.
		Engine.Tap(points.GetComponentsInChildren<MapPoint>()[2].gameObject);
		Assert.Equal(-10, Profile.CurrentDungeon);
		Assert.Equal(2, Profile.MPLevel);
		Engine.RunFor(3);
		Assert.Equal("SelectMenu", Application.loadedLevelName);
	}

	/// <summary>
	/// Read on every use, so it follows the profile that the latest Start selected.
	/// </summary>
	static UserProfile Profile { get { return Manager.UserProfileManager.GetSelectedProfile(); } }

	[Fact]
	public void MapRewardButtonGivesTodaysDailyRewardOnce()
	{
		MapPanel map = Map(p => { });
		Engine.RunFor(1);
		int coins = Profile.Coins;
		// The reward button hides itself and opens the DailyReward popup with seven days.
		Click(map, "rewardButton");
		Engine.RunFor(1);
		Assert.False(Get(map, "rewardButton").activeSelf);
		DailyRewardContent[] days = Manager.PopupManager.GetPopupByType(PopupType.DailyReward).GetComponentsInChildren<DailyRewardContent>();
		Assert.Equal(7, days.Length);
		// Day one carries the today mark and an amount of 100, and exactly those 100 coins are
		// added and saved as a string under Hero1_CoinTotal.
		Assert.True(days[0].transform.Find("todayMark").GetComponent<UISprite>().enabled);
		Assert.Equal("100", days[0].transform.Find("amountLabel").GetComponent<UILabel>().text);
		Assert.Equal(coins + 100, Profile.Coins);
		Assert.Equal((coins + 100).ToString(), PlayerPrefs.GetString("Hero1_CoinTotal"));
		Assert.Equal(1, PlayerPrefs.GetInt("LastAwardDay"));
		Assert.False(Manager.DailyRewardManager.HasDailyReward());
		Press<PopupClose>(PopupType.DailyReward);
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.DailyReward));
		// Once the reward is taken, showing the popup again pays nothing.
		Manager.DailyRewardManager.ShowDailyRewardPopup();
		Assert.Equal(coins + 100, Profile.Coins);
	}

	[Fact]
	public void DailyRewardFollowsConsecutiveDaysAndAMissedDayRestartsTheCycle()
	{
		Start();
		Game.Load("Map", "DailyRewardPopup");
		UserProfileManager profiles = Manager.UserProfileManager;
		// The previous award was yesterday at day 1, so this is a consecutive day: day 2 pays 150
		// coins and one CI01, and LastAwardDay becomes 2.
		profiles.FirstAwardDayTime = DateTime.Today.AddDays(-1);
		profiles.LastAwardDay = 1;
		int coins = Profile.Coins, bombs = Profile.InGameItemQty["CI01"];
		Manager.DailyRewardManager.ShowDailyRewardPopup();
		Assert.Equal(2, Manager.DailyRewardManager.AwardGift);
		Assert.Equal(coins + 150, Profile.Coins);
		Assert.Equal(bombs + 1, Profile.InGameItemQty["CI01"]);
		Assert.Equal(2, profiles.LastAwardDay);

		// With the last award three days back, a day was missed, so the cycle restarts at gift 1.
		// It pays 100 more coins (150 + 100 = 250 in total) and resets FirstAwardDayTime to today
		// and LastAwardDay to 1.
		profiles.FirstAwardDayTime = DateTime.Today.AddDays(-3);
		Manager.DailyRewardManager.ShowDailyRewardPopup();
		Assert.Equal(1, Manager.DailyRewardManager.AwardGift);
		Assert.Equal(coins + 250, Profile.Coins);
		Assert.Equal(DateTime.Today, profiles.FirstAwardDayTime);
		Assert.Equal(1, profiles.LastAwardDay);
	}

	[Fact]
	public void TheOneOffRewardIsPendingOnceThenDeliveredWithItsPopup()
	{
		Start();
		Game.Load("Lobby", "RewardPopup");
		DailyRewardManager rewards = Manager.DailyRewardManager;
		// Processing the same one-off reward twice stores its key "8" once, in pReward00, and no
		// pReward01 is written.
		rewards.ProcessOneOffReward(DailyRewardManager.KEY_PVP_FIRST_WON);
		rewards.ProcessOneOffReward(DailyRewardManager.KEY_PVP_FIRST_WON);
		Assert.Equal("8", PlayerPrefs.GetString("pReward00"));
		Assert.False(PlayerPrefs.HasKey("pReward01"));
		int gems = Profile.Gems, bombs = Profile.InGameItemQty["CI03"];
		((Definition)Manager.GiftConfig.GetDefinitionByInternalKey("8").ChildObjectMap["ItemGift"]).AttributeMap["CI03"] = "2";
		rewards.ShowRewardPopup("8");
		Engine.RunFor(1);
		// Delivery pays 3 gems and 2 CI03 and shows each as "x n". It moves the key from pReward00
		// to rReward00.
		Assert.Equal(gems + 3, Profile.Gems);
		Assert.Equal(bombs + 2, Profile.InGameItemQty["CI03"]);
		Assert.Equal("8", PlayerPrefs.GetString("rReward00"));
		Assert.False(PlayerPrefs.HasKey("pReward00"));
		UILabel[] quantities = Manager.PopupManager.GetPopupByType(PopupType.Reward).GetComponentsInChildren<UILabel>();
		Assert.Contains(quantities, l => l.text == "x 3");
		Assert.Contains(quantities, l => l.text == "x 2");
		Press<PopupConfirm>(PopupType.Reward);
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.Reward));
		// The reward is already received, so processing it again leaves nothing pending.
		rewards.ProcessOneOffReward(DailyRewardManager.KEY_PVP_FIRST_WON);
		Assert.Empty(Manager.UserProfileManager.PendRewardList);
	}

	[Fact]
	public void MapShowsFreeCoinsOnlyWithOffersAndTheBonusAnnouncementOnce()
	{
		// Offers are cleared first; with none, the free-coins sprite and its button's collider are
		// disabled and a Banner popup is shown.
		Muneris.Offers.Clear();
		MapPanel map = Map(p => { });
		Engine.RunFor(1);
		Assert.False(Get(map, "freeCoinsBtn").GetComponent<UISprite>().enabled);
		Assert.False(map.transform.Find("FreeCoinsButton").collider.enabled);
		Assert.NotNull(Manager.PopupManager.GetPopupByType(PopupType.Banner));

		Muneris.Offers.Add(new Muneris.Message(Muneris.MessageType.Credit, "offer", 5));
		// The second map is built with one offer present; the offers are cleared right after it
		// has run so later tests see none.
		map = MapScene();
		Engine.RunFor(1);
		Muneris.Offers.Clear();
		Assert.True(Get(map, "freeCoinsBtn").GetComponent<UISprite>().enabled);
		// This time the sprite is enabled and no Banner popup is shown.
		Assert.Null(Manager.PopupManager.GetPopupByType(PopupType.Banner));
	}

	[Fact]
	public void MapAsksForARatingAtStageFiveUntilConfirmedOrTooOftenRefused()
	{
		// The store is set to Google for this test only; the finally block restores Others even
		// when an assertion fails.
		Manager.CurrentStore = Manager.Store.Google.ToString();
		try
		{
			MapPanel map = Map(p =>
			{
				p.LevelProgress[1] = 5;
				// These settings keep the unlock notice and the bonus-stage announcement from
				// showing, so the first Massage popup is the rating question reached at stage 5.
				p.UnlockNotificationDungeon = 1;
				Manager.UserProfileManager.isWatchedBounsStageAnnounce = true;
			});
			Engine.RunFor(3);
			Press<PopupCancel>(PopupType.Massage);
			UserProfileManager profiles = Manager.UserProfileManager;
			// After the cancel the stored chance to ask is 0.5.
			Assert.Equal(0.5f, profiles.RatingPopupPercentage);
			map.PressRatingPopup(PopupResponse.Confirm);
			Assert.Equal(0f, PlayerPrefs.GetFloat(UserProfileManager.KEY_RATING_POPUP_PERCENTAGE));
			Assert.Contains(Engine.Log, l => l.StartsWith("Application.OpenURL market://"));
			profiles.RatingPopupPercentage = 0.25f;
			// Closing at 0.25 drops the chance to 0, so the question is no longer asked.
			map.PressRatingPopup(PopupResponse.Close);
			Assert.Equal(0f, profiles.RatingPopupPercentage);
		}
		finally
		{
			Manager.CurrentStore = Manager.Store.Others.ToString();
		}
	}

	static UILabel[] Unlocks(int dungeon, int stage)
	{
		// The progress is set before Upgrade loads, so the UnlockWatcher built below sees the new
		// stage.
		Profile.LevelProgress[dungeon] = stage;
		Game.Load("Upgrade", "UnlockPopup");
		Engine.Frame();
		UILabel[] labels = new UILabel[5];
		Scene<UnlockWatcher>(watcher =>
		{
			// Five disabled labels fill newLabels; the watcher enables the ones that mark
			// something new.
			for (int i = 0; i < labels.Length; i++) (labels[i] = new GameObject("New" + i).AddComponent<UILabel>()).enabled = false;
			Field(watcher, "newLabels").SetValue(watcher, labels);
		});
		Engine.RunFor(1);
		return labels;
	}

	static string UnlockImage()
	{
		PopupController popup = Manager.PopupManager.GetPopupByType(PopupType.Unlock);
		// Returns null when no Unlock popup is showing, so a test can assert that nothing was
		// announced.
		return popup == null ? null : popup.transform.Find("image").GetComponent<UISprite>().spriteName;
	}

	[Fact]
	public void ReachingStageTwoAnnouncesTheCreatureItUnlocks()
	{
		Start();
		UILabel[] labels = Unlocks(1, 2);
		// Reaching stage 2 of dungeon 1 shows the icon_G03 image, enables the first label and
		// saves 2 as Hero1_UnlockNotificationLevel.
		Assert.Equal("icon_G03", UnlockImage());
		Assert.True(labels[0].enabled);
		Assert.Equal("2", PlayerPrefs.GetString("Hero1_UnlockNotificationLevel"));
		Press<PopupConfirm>(PopupType.Unlock);
		Assert.Null(UnlockImage());
	}

	[Fact]
	public void UnlocksAreAnnouncedOnceAndNotAtTheFirstStageAndAutoHeroesTooAtTheirLevel()
	{
		Start();
		Unlocks(1, 1);
		// Stage 1 announces nothing.
		Assert.Null(UnlockImage());
		Unlocks(1, 2);
		// The second visit at stage 2 shows no popup, because level 2 was announced on the first.
		Unlocks(1, 2);
		Assert.Null(UnlockImage());
		UILabel[] labels = Unlocks(1, 4);
		// At stage 4 the popup shows the icon from B03's own definition, and the third label is
		// enabled.
		Assert.Equal(Manager.ArmyUnitConfig.GetDefinitionByInternalKey("B03").GetAttributeValue("icon"), UnlockImage());
		Assert.True(labels[2].enabled);
	}

	// What shows the dungeon popup hands it the dungeon's setting under the popup's type.
	static PopupController Dungeon(int id)
	{
		Definition setting = Manager.DungeonConfig.getDungeonSetting(id);
		// The popup type's number is the definition's id; the setting's Id and attributes travel
		// with it.
		Definition def = new Definition(((int)PopupType.Dungeon).ToString());
		def.Id = setting.Id;
		def.AttributeMap = setting.AttributeMap;
		PopupController popup = Manager.PopupManager.ShowPopup(null, def);
		Engine.RunFor(1);
		return popup;
	}

	static string Text(Component popup, string label)
	{
		return popup.transform.Find(label).GetComponent<UILabel>().text;
	}

	[Fact]
	public void UnlockingADungeonPaysItsPrice()
	{
		Start();
		Game.Load("Map", "DungeonPopup");
		Profile.Coins = 600;
		// With 600 coins and a price of 500, the confirm leaves 100, which is saved as a string
		// under Hero1_CoinTotal.
		PopupController popup = Dungeon(2);
		Assert.Equal("500", Text(popup, "priceLabel"));
		Engine.Tap(popup.GetComponentInChildren<PopupConfirm>().gameObject);
		Assert.Equal(100, Profile.Coins);
		Assert.Equal("100", PlayerPrefs.GetString("Hero1_CoinTotal"));
	}

	[Fact]
	public void ADungeonTooDearSaysSoAndTakesNothingAndAReachedOneIsFree()
	{
		Start();
		Game.Load("Map", "DungeonPopup");
		Profile.Coins = 499;
		Localization words = Localization.instance;
		PopupController popup = Dungeon(2);
		// At 499 coins, one short of the 500 price, the message is txt_DungeonNotEnoughCoins with
		// txt_Coins put into it, and the image button is disabled.
		Assert.Equal(string.Format(words.Get("txt_DungeonNotEnoughCoins"), words.Get("txt_Coins")), Text(popup, "messageLabel"));
		Assert.False(popup.GetComponentInChildren<UIEnhancedImageButton>().enabled);
		Engine.Tap(popup.GetComponentInChildren<PopupConfirm>().gameObject);
		Engine.RunFor(1);
		// Tapping confirm anyway takes no coins.
		Assert.Equal(499, Profile.Coins);

		// Dungeon 1 shows the unlocked text and costs nothing.
		popup = Dungeon(1);
		Assert.Equal(words.Get("txt_DungeonUnlocked1"), Text(popup, "messageLabel"));
		Engine.Tap(popup.GetComponentInChildren<PopupConfirm>().gameObject);
		Assert.Equal(499, Profile.Coins);
	}
}
