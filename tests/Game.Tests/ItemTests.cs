using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Items: before-game items at the start, slot items with their shared cooldown, drops that are picked or go.
public class ItemTests
{
	[Fact]
	public void SlotItemsShareACooldownAndUseUpTheirQuantities()
	{
		UserProfile profile = Play(p =>
		{
			p.SlotItemKey[0] = new List<string> { "CI01", "CI02" };
			p.InGameItemQty["CI01"] = 2;
			p.InGameItemQty["CI02"] = 1;
		});
		Hero hero = InGame.Units.SummonedHero;
		SlotItemButton heal = GameObject.Find("ItemControl/Item0").GetComponent<SlotItemButton>();
		SlotItemButton defense = GameObject.Find("ItemControl/Item1").GetComponent<SlotItemButton>();
		Assert.Equal("CI01", heal.ItemKey);
		Assert.Equal("1", defense.FilledButton.Label.text);
		hero.Hp = 200;
		heal.SendMessage("OnClick");
		Assert.InRange(hero.Hp, 400f, 401f);
		Assert.Equal(1, profile.InGameItemQty["CI01"]);
		Assert.Equal("1", heal.FilledButton.Label.text);
		Assert.True(defense.FilledButton.filling);
		defense.SendMessage("OnClick");
		Assert.Equal(0f, hero.Defense);

		Engine.RunFor(3.1f);
		defense.SendMessage("OnClick");
		Assert.Equal(50f, hero.Defense);
		Assert.Equal(0, profile.InGameItemQty["CI02"]);
		Assert.False(defense.FilledButton.allowPress);
		Engine.RunFor(10f);
		Assert.Equal(0f, hero.Defense);
	}

	[Fact]
	public void ABeforeGameItemIsSpentAtTheStartAndRaisesTheHerosLife()
	{
		UserProfile profile = Play(p =>
		{
			p.ActivatedItem = new List<string> { "BI01" };
			p.BeforeGameItemQty["BI01"] = 2;
		});
		Hero hero = InGame.Units.SummonedHero;
		Assert.Equal(600f, hero.MaxHp);
		Assert.Equal(600f, hero.Hp);
		Assert.Equal(1, profile.BeforeGameItemQty["BI01"]);
		Assert.Equal("1", PlayerPrefs.GetString("Hero1_BI01_ItemQty"));
		Assert.Empty(profile.ActivatedItem);
		Assert.Contains("BI01", InGame.Core.GetComponent<ItemManager>().ActivitedBuffKeys);
	}

	[Fact]
	public void ADroppedItemIsPickedByATapOrGoesAfterAWhile()
	{
		Play(p => { });
		DropItemsManager drops = InGame.Core.GetComponent<DropItemsManager>();
		Kill(new Vector3(10, 0.3f, 0), 0);	// draws 0.73: no drop
		Assert.Null(Object.FindObjectOfType(typeof(Item)));
		Kill(new Vector3(12, 0.3f, 0), 1);	// draws 0.25: one of the items with a resource name drops
		Assert.Equal(12f, ((Item)Object.FindObjectOfType(typeof(Item))).transform.position.x);
		Item coins = drops.LoadItem(Manager.ItemConfig.GetDefinitionByInternalKey("Coins")).GetComponent<Item>();
		Item mp = drops.LoadItem(Manager.ItemConfig.GetDefinitionByInternalKey("CI04")).GetComponent<Item>();
		coins.SendMessage("OnClick");
		Assert.Equal(10, drops.CollectedCoins);
		Engine.Frame();
		Assert.True(coins == null);
		Engine.RunFor(8.1f);
		Assert.True(mp == null);
		Assert.Empty(drops.PickedList);

		mp = drops.LoadItem(Manager.ItemConfig.GetDefinitionByInternalKey("CI04")).GetComponent<Item>();
		mp.SendMessage("OnClick");
		drops.SavePickedItem();
		Assert.Equal(1, Manager.UserProfileManager.GetSelectedProfile().InGameItemQty["CI04"]);
		Assert.Equal("1", PlayerPrefs.GetString("Hero1_CI04_ItemQty"));
	}

	static void Kill(Vector3 at, int seed)
	{
		Character enemy = InGame.Units.UnitSpawn("E01", at, UnitOwner.Enemy).GetComponentInChildren<Character>();
		Engine.Frame();
		Random.seed = seed;
		enemy.DealDamage(1000);
	}

	// A player who passed the tutorial starts stage 1-1 with this kit.
	static UserProfile Play(System.Action<UserProfile> kit)
	{
		Game.Start();
		Manager.UserProfileManager.isPassedTutorial = true;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.SelectedArmy = new List<string> { "G01" };
		profile.SelectedSummonArmy = new List<string> { "B02", "B03", "G01", "Lock", "Lock", "Lock" };
		kit(profile);
		InGame.Load();
		Engine.Frames(3);
		return profile;
	}
}
