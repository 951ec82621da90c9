/*
 * Plays stage 1-1 with an item kit set on the profile, then checks how slot items, before-game
 * items and drops change the hero and the saved quantities. Play marks the tutorial passed and
 * fixes the army, so every test starts from the same lineup. Drop seeds Unity's Random just before
 * each kill, which makes whether and what an enemy drops repeatable.
 */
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
		Engine.Tap(heal.gameObject);
		// The heal item raises life by 200, from 200 to about 400.
		Assert.InRange(hero.Hp, 400f, 401f);
		Assert.Equal(1, profile.InGameItemQty["CI01"]);
		Assert.Equal("1", heal.FilledButton.Label.text);
		// Using one slot item starts the cooldown on the other one too.
		Assert.True(defense.FilledButton.filling);
		Engine.Tap(defense.gameObject);
		// A tap during the shared cooldown changes nothing.
		Assert.Equal(0f, hero.Defense);

		// After 3.1 s the cooldown is over. The defense item gives 50 and uses the last CI02, so
		// its button refuses presses, and the buff is gone 10 s later.
		Engine.RunFor(3.1f);
		Engine.Tap(defense.gameObject);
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
		// BI01 raises the maximum life from 500 to 600 and fills it. One of the two held is spent,
		// and ActivatedItem is emptied.
		Assert.Equal(600f, hero.MaxHp);
		Assert.Equal(600f, hero.Hp);
		Assert.Equal(1, profile.BeforeGameItemQty["BI01"]);
		Assert.Equal("1", PlayerPrefs.GetString("Hero1_BI01_ItemQty"));
		Assert.Empty(profile.ActivatedItem);
		Assert.Contains("BI01", InGame.Core.GetComponent<ItemManager>().ActivitedBuffKeys);
	}

	[Fact]
	public void ADroppedItemIsPickedByATapOrGoesAfterAWhileAndAWinKeepsWhatWasPicked()
	{
		UserProfile profile = InGame.Play(1, 1, "ResultPopup");
		Engine.Frames(3);
		int coins = profile.Coins;
		Assert.Null(Drop(10, 0));	// draws 0.73: no drop
		Item[] items = { Drop(12, 1), Drop(14, 3) };	// draw 0.25 and 0.29, then each of the two items with a resource name
		// The seed whose drop was CI04 is kept, so a later drop with that seed yields CI04 again.
		int mpSeed = items[0].ItemDef.Key == "CI04" ? 1 : 3;
		Item coin = System.Array.Find(items, i => i.ItemDef.Key == "Coins"), mp = System.Array.Find(items, i => i.ItemDef.Key == "CI04");
		Assert.NotNull(coin.GetComponent<tk2dSprite>());
		Engine.Tap(coin.gameObject);
		Engine.Frame();
		Assert.True(coin == null);
		// The MP item that was not tapped is gone within 8.1 s.
		Engine.RunFor(8.1f);
		Assert.True(mp == null);
		Engine.Tap(Drop(16, mpSeed).gameObject);

		InGame.Unit("Unit/Enemy/U01").DealDamage(100000f);
		Engine.RunFor(8f);
		Assert.Equal(coins + 100 + 10, profile.Coins);
		Assert.Equal(1, profile.InGameItemQty["CI04"]);
		Assert.Equal("1", PlayerPrefs.GetString("Hero1_CI04_ItemQty"));
	}

	// An enemy killed at x, with the random draws that follow seeded; the item it dropped there, if any.
	static Item Drop(float x, int seed)
	{
		Character enemy = InGame.Spawn("E01", UnitOwner.Enemy, x);
		Engine.Frame();
		// The seed is set after the spawn frame and just before the kill, so the drop draws depend
		// only on the seed.
		Random.seed = seed;
		enemy.DealDamage(1000);
		// The item is matched by its exact x, so every Drop call needs a distinct x.
		return System.Array.Find((Item[])Object.FindObjectsOfType(typeof(Item)), i => i.transform.position.x == x);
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
		Engine.Frames(4);
		return profile;
	}
}
