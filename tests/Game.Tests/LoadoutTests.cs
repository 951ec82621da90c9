/*
 * Builds the SelectMenu scene by hand from its controllers and prefabs, then walks the loadout
 * steps: allies, then skills, then items. Next saves a step and moves on; Back saves it and goes
 * back. Results are checked in the list configs that UserProfileManager saves under Hero1 keys,
 * and in the scene loaded afterwards. PvP tests also set the game mode and NetworkEventManager's
 * state, and one joins a second Photon client to the host's room. The last test covers the tabbed
 * variant, where a SlotGroupControl shows the slots of the active tab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static UpgradeTests;

// The loadout before a battle: allies, skills and items put in slots, saved to the profile, then the battle or the lobby.
public class LoadoutTests : System.IDisposable
{
	// Each PvP test starts with a fresh Photon client and leaves none.
	public void Dispose() { Game.FreshServices(); }

	class Menu
	{
		public SelectionController Controller;
		public Transform[] Heroes;
		public SlotController Slots;
		public UIButtonEventDispatcher Next, Back;
	}

	static UIButtonEventDispatcher Dispatcher(string name)
	{
		return new GameObject(name, typeof(BoxCollider)).AddComponent<UIButtonEventDispatcher>();
	}

	static SelectTableController Table(string name)
	{
		GameObject go = new GameObject(name);
		// Components are added while the object is inactive and their private fields are filled
		// through Set, so the fields hold their values when activation runs the start-up code.
		go.SetActive(false);
		SelectTableController table = go.AddComponent<SelectTableController>();
		foreach (string cell in new[] { "allyCellPrefab", "skillCellPrefab", "itemCellPrefab" }) Set(table, cell, View("Prefabs/UI/SelectTableCell"));
		Set(table, "arrowButton", new[] { new GameObject("L").AddComponent<UISprite>(), new GameObject("R").AddComponent<UISprite>() });
		Set(table, "dragBox", new[] { new GameObject("L").AddComponent<BoxCollider>(), new GameObject("R").AddComponent<BoxCollider>() });
		go.SetActive(true);
		return table;
	}

	// The SelectMenu scene as it holds the selection: slots, the scroll and slide tables, the info panel, next and back.
	static Menu SelectMenu()
	{
		Scene("SelectMenu");
		Menu menu = new Menu { Next = Dispatcher("Next"), Back = Dispatcher("Back") };
		GameObject go = new GameObject("Slots");
		go.SetActive(false);
		// Set returns its target, so the filled SlotController can be kept straight away.
		menu.Slots = Set(go.AddComponent<SlotController>(), "slotPrefab", View("Prefabs/UI/Slot").GetComponent<Slot>());
		go.SetActive(true);
		go = new GameObject("Selection");
		go.SetActive(false);
		menu.Controller = go.AddComponent<SelectionController>();
		Set(menu.Controller, "slotController", menu.Slots);
		Set(menu.Controller, "scrollTableController", Table("Scroll"));
		Set(menu.Controller, "slideTableController", Table("Slide"));
		Set(menu.Controller, "tableController", Table("Table"));
		Set(menu.Controller, "infoPanel", new GameObject("Info").AddComponent<InfoPanel>());
		Set(menu.Controller, "nextButtonDispatcher", menu.Next);
		Set(menu.Controller, "backButtonDispatcher", menu.Back);
		go.SetActive(true);
		go = new GameObject("Hero");
		go.SetActive(false);
		SelectionMenu hero = go.AddComponent<SelectionMenu>();
		// Child creates the whole path, so "Random/Icon" makes a Random object with an Icon child;
		// only the first three entries are hero models.
		menu.Heroes = new[] { "Hero1", "Hero2", "Hero3", "Random/Icon" }.Select(n => Child(go, n)).ToArray();
		Set(hero, "heroModel", menu.Heroes.Take(3).ToArray());
		Set(hero, "randonIcon", menu.Heroes[3].gameObject.AddComponent<UISprite>());
		Transform count = Child(go, "Count");
		count.gameObject.AddComponent<TweenScale>();
		Set(hero, "countDownMessage", count.gameObject.AddComponent<UILabel>());
		Set(hero, "nextButtonDispatcher", menu.Next);
		go.SetActive(true);
		// Two frames let the controllers start and fill their tables and slots.
		Engine.Frames(2);
		return menu;
	}

	/// <summary>
	/// Creates a new object for each segment, each one a child of the previous, and returns the
	/// last. It never looks up an existing child, so two calls with the same path make duplicates.
	/// </summary>
	static Transform Child(GameObject parent, string path)
	{
		Transform t = parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform child = new GameObject(name).transform;
			child.parent = t;
			t = child;
		}
		return t;
	}

	static void Pick(string key)
	{
		// First throws if no shown cell has the key, so a missing key fails the test right here.
		SelectTableCell cell = Object.FindObjectsOfType(typeof(SelectTableCell)).Cast<SelectTableCell>().First(c => c.Def != null && c.Def.Key == key);
		Engine.Tap(cell.GetComponentInChildren<UIButtonEventDispatcher>().gameObject);
		Engine.Frame();
	}

	static void Clear(Menu menu, int slot)
	{
		// Tapping a filled slot empties it.
		Engine.Tap(menu.Slots.slotList[slot].GetComponentInChildren<UIButtonEventDispatcher>().gameObject);
		Engine.Frame();
	}

	static void Press(UIButtonEventDispatcher button)
	{
		Engine.Tap(button.gameObject);
		// Two frames after the tap let the step change take effect.
		Engine.Frames(2);
	}

	static string[] Slotted(Menu menu)
	{
		// Empty slots read as null, so the array shows both the slot count and the order.
		return menu.Slots.slotList.Select(s => s.Def == null ? null : s.Def.Key).ToArray();
	}

	[Fact]
	public void AlliesSkillsAndAnItemAreSavedThenTheBattleLoads()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.BeforeGameItemQty["BI01"] = 1;
		Menu menu = SelectMenu();
		Pick("G02");
		Pick("G01");
		// Slots locked and unlocked again take taps.
		menu.Slots.LockAllCells(true);
		menu.Slots.LockAllCells(false);
		Clear(menu, 0);
		Pick("G01");
		// Picking G01 while it is already in slot 1 adds nothing, so slot 0 stays empty until G02
		// fills the gap.
		Assert.Equal(new[] { null, "G01" }, Slotted(menu));
		Pick("G02");
		Assert.Equal(new[] { "G02", "G01" }, Slotted(menu));
		Press(menu.Next);
		// The second step shows the skill slots, and HEROSP01 fills the first of its two.
		Assert.Equal(new[] { "HEROSP01", null }, Slotted(menu));
		Press(menu.Next);
		Pick("BI01");
		Press(menu.Next);
		Assert.Equal(new[] { "G02", "G01" }, Manager.UserProfileManager.GetListConfig("Hero1_ArmySummonList"));
		// The summon list has seven places: the chosen allies fill the third and fourth, and every
		// other place stays "Lock".
		Assert.Equal(new[] { "Lock", "Lock", "G02", "G01", "Lock", "Lock", "Lock" }, Manager.UserProfileManager.GetListConfig("Hero1_SummonList"));
		Assert.Equal(new[] { "HEROSP01" }, Manager.UserProfileManager.GetListConfig("Hero1_SelectedSP"));
		Assert.Equal(new[] { "BI01" }, Manager.UserProfileManager.GetListConfig("Hero1_UsedItem"));
		IntoTheBattle();
	}

	static void IntoTheBattle()
	{
		Travel();
		Assert.Equal("InGame", Application.loadedLevelName);
	}

	[Fact]
	public void BackSavesTheStepAndLeavesFromTheFirst()
	{
		Game.Start();
		Menu menu = SelectMenu();
		Pick("G01");
		Press(menu.Next);
		Clear(menu, 0);
		Press(menu.Back);
		Assert.Empty(Manager.UserProfileManager.GetListConfig("Hero1_SelectedSP"));
		Assert.Equal(new[] { "G01", null }, Slotted(menu));
		Press(menu.Back);
		Assert.Equal(new[] { "G01" }, Manager.UserProfileManager.GetListConfig("Hero1_ArmySummonList"));
		Travel();
		Assert.Equal("Upgrade", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ABonusStagesPresetArmyIsLockedInItsSlots(bool nextDuringTheDraw)
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.CurrentDungeon = -10;
		profile.CurrentStage = 1;
		// The preset for dungeon -10, stage 1, is loaded before the menu is built, so the slots
		// open already filled.
		profile.LoadPresetUserProfile(-10, 1);
		Menu menu = SelectMenu();
		string[] preset = Slotted(menu);
		Assert.Equal(new[] { "G01", "G02" }, preset.OrderBy(k => k));
		Clear(menu, 0);
		// Clearing a preset slot leaves it unchanged.
		Assert.Equal(preset, Slotted(menu));
		// the hero is drawn at random for 3 s, or at once by next; then its icon stays
		if (nextDuringTheDraw) Press(menu.Next);
		UISprite icon = GameObject.Find("Hero/heroIcon").GetComponent<UISprite>();
		// Records the icon on each of 105 frames to see the draw run and end.
		string[] shown = Enumerable.Range(0, 105).Select(i => { Engine.Frame(); return icon.spriteName; }).ToArray();
		Assert.Equal(new[] { profile.IngameHeroKey }, menu.Heroes.Where(h => h.gameObject.activeSelf).Select(h => h.name));
		// Built from the hero key's fifth character on, so a key of "Hero2" gives "icon_A02".
		string drawn = "icon_A0" + profile.IngameHeroKey.Substring(4);
		Assert.Equal(drawn, shown.Last());
		// With Next pressed during the draw, the icon never changes on any recorded frame.
		if (nextDuringTheDraw) Assert.All(shown, s => Assert.Equal(drawn, s));
		if (!nextDuringTheDraw) Press(menu.Next);
		// With a preset army, nothing is saved to the ally list.
		Assert.Empty(Manager.UserProfileManager.GetListConfig("Hero1_ArmySummonList"));
		Press(menu.Back);
		// Two Backs leave from the first step, and from a bonus stage that leads to the Map, not
		// Upgrade.
		Press(menu.Back);
		Travel();
		Assert.Equal("Map", Application.loadedLevelName);
	}

	static UserProfile Pvp()
	{
		Game.FreshServices();
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.GameMode = GamePlayMode.PVP;
		// The menu starts from WaitingSetup, and finishing it should move the state to
		// WaitingStartGame.
		Manager.NetworkEventManager.StartGameState = StartGameState.WaitingSetup;
		return profile;
	}

	[Fact]
	public void PvpItemsFollowTheSharedOnesAndTheLobbyWaitsForTheStart()
	{
		UserProfile profile = Pvp();
		profile.InGameItemQty["CI05"] = 1;
		Menu menu = SelectMenu();
		Press(menu.Next);
		Press(menu.Next);
		Pick("CI05");
		Press(menu.Next);
		List<string> slotted = Manager.UserProfileManager.GetListConfig("Hero1_1_SlotItem");
		// The first four slots hold the shared items in any order, so they are sorted here; the
		// fifth holds the PvP item that was picked.
		Assert.Equal(new[] { "CI01", "CI02", "CI03", "CI04", "CI05" }, slotted.Take(4).OrderBy(k => k).Append(slotted[4]));
		Assert.Equal(StartGameState.WaitingStartGame, Manager.NetworkEventManager.StartGameState);
		Travel();
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	[Fact]
	public void WithTwoPlayersInTheRoomTheCountdownMovesOnByItself()
	{
		Pvp();
		PhotonNetworkManager host = Manager.PhotonNetworkManager, guest = new PhotonNetworkManager();
		guest.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", "guest");
		guest.Service();
		guest.JoinRoom(host.CurrentRoom.Name);
		// Two rounds of servicing both clients let the join reach the host, so the room holds two
		// players.
		for (int i = 0; i < 2; i++) { guest.Service(); host.Service(); }
		Menu menu = SelectMenu();
		Pick("G02");
		Pick("G01");
		// After 9 s the scene change has started but not finished; Travel completes it.
		Engine.RunFor(9f);
		Assert.Equal("SelectMenu", Application.loadedLevelName);
		Travel();
		Assert.Equal(new[] { "G02", "G01" }, Manager.UserProfileManager.GetListConfig("Hero1_ArmySummonList"));
		Assert.Equal("Lobby", Application.loadedLevelName);
		// the Lobby's ready page shows the chosen allies in their slots
		Object.Instantiate(Resources.Load("Scenes/Lobby", typeof(GameObject)));
		Engine.Frame();
		UISprite[] army = Enumerable.Range(0, 5).Select(i => GameObject.Find("PlayerInfo/Army" + i).GetComponent<UISprite>()).ToArray();
		// Five army sprites, with disabled ones read as null, so only the two chosen allies
		// appear, in order.
		Assert.Equal(new[] { "icon_G02", "icon_G01", null, null, null }, army.Select(a => a.enabled ? a.spriteName : null));
	}

	// The tab variant: a tab host whose tabs show the Ally and Item panels, and the slot group above them.
	static SlotGroupControl TabbedSelect(out UITab[] tabs)
	{
		Scene("SelectMenu");
		GameObject host = new GameObject("Tabs");
		host.SetActive(false);
		host.AddComponent<UIPanel>();
		UITabHost tabHost = host.AddComponent<UITabHost>();
		GameObject group = new GameObject("Slots");
		group.transform.parent = host.transform;
		SlotGroupControl slots = group.AddComponent<SlotGroupControl>();
		slots.selectButtonObject = View("Prefabs/UI/SlotButton");
		Set(slots, "tabHost", tabHost);
		Set(slots, "infoPanel", new GameObject("Info").AddComponent<InfoPanel>());
		// Each tab gets a child panel holding SelectAlly or SelectItem, linked both ways with the
		// slot group, plus a UITab tied to the host, its panel and a UITabController.
		tabs = new[] { "Ally", "Item" }.Select(name =>
		{
			Transform tab = Child(host, name + "Tab");
			tab.gameObject.AddComponent<Animation>();
			tab.gameObject.AddComponent<UIButton>();
			tab.gameObject.AddComponent<BoxCollider>();
			GameObject panel = Child(tab.gameObject, name).gameObject;
			panel.AddComponent<UIDraggablePanel>();
			panel.AddComponent<UITable>();
			SelectPanel select = name == "Ally" ? panel.AddComponent<SelectAlly>() : (SelectPanel)panel.AddComponent<SelectItem>();
			Set(Set(select, "selectButtonObject", View("Prefabs/UI/SelectButton")), "slotGroupControl", slots);
			Set(slots, "select" + name, select);
			UITab uiTab = tab.gameObject.AddComponent<UITab>();
			Set(Set(Set(uiTab, "tabHost", tabHost), "panel", panel.AddComponent<UIPanel>()), "tabController", tab.gameObject.AddComponent<UITabController>());
			return uiTab;
		}).ToArray();
		// The Ally tab is shown first.
		Set(tabHost, "defaultTab", tabs[0]);
		host.SetActive(true);
		Engine.Frame();
		return slots;
	}

	static SelectButton SelectButtonOf(string key)
	{
		// First throws if no button has the key, and a button whose Def is null throws as well.
		return Object.FindObjectsOfType(typeof(SelectButton)).Cast<SelectButton>().First(b => b.Def.Key == key);
	}

	static void Select(string key)
	{
		Engine.Tap(SelectButtonOf(key).gameObject);
	}

	[Fact]
	public void TheTabbedSlotGroupFillsClearsAndSavesTheShownTabsSlots()
	{
		Game.Start();
		Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty["BI01"] = 2;
		SlotGroupControl slots = TabbedSelect(out UITab[] tabs);
		foreach (string unit in new[] { "G01", "G02" })
			Assert.Equal("12", SelectButtonOf(unit).Labels[0].text);
		Select("G01");
		Select("G02");
		Assert.Equal(new[] { "G01", "G02" }, slots.GetSelectedSlotKeyList());
		// Tapping the first slot button removes G01, and G02 moves up to the first place.
		Engine.Tap(slots.GetComponentInChildren<SlotButton>().gameObject);
		Assert.Equal(new[] { "G02" }, slots.GetSelectedSlotKeyList());
		slots.SendMessage("SaveSlot");
		Assert.Equal(new[] { "G02" }, Manager.UserProfileManager.GetListConfig("Hero1_ArmySummonList"));

		Engine.Tap(tabs[1].gameObject);
		// After the switch to the Item tab, the refresh makes the slot group show item slots.
		slots.SendMessage("RefreshSlotGroup");
		Select("BI01");
		// A second select of BI01 adds no second slot, and afterwards the button reads X1.
		Select("BI01");
		Assert.Equal(new[] { "BI01" }, slots.GetSelectedSlotKeyList());
		Assert.Equal("X1", SelectButtonOf("BI01").Labels[0].text);
		slots.SendMessage("SaveSlot");
		Assert.Equal(new[] { "BI01" }, Manager.UserProfileManager.GetListConfig("Hero1_UsedItem"));
	}
}
