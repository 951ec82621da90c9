using UnityEngine;
using Xunit;

// The start: Manager wakes in InitScene, makes the default hero profiles on the first run and loads Title.
public class StartTests
{
	[Fact]
	public void FirstRunMakesTheDefaultProfilesAndLoadsTitle()
	{
		Game.Start();
		foreach (string hero in new[] { "Hero1", "Hero2", "Hero3" })
		{
			// The first run writes these keys for all three heroes, and summon slot 00 starts
			// locked.
			Assert.Equal("1", PlayerPrefs.GetString(hero + "_" + hero));
			Assert.True(PlayerPrefs.HasKey(hero + "_CurrentDungeon"));
			Assert.Equal("Lock", PlayerPrefs.GetString(hero + "_SummonList00"));
		}
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.NotNull(Manager.FacebookWrapper);
	}

	[Fact]
	public void ASecondStartKeepsTheProfiles()
	{
		Game.Start();
		PlayerPrefs.SetString("SelectedHero", "Hero2");
		PlayerPrefs.SetString("Hero2_SummonList00", "G01");
		// A restart keeps the saved prefs, so the changed slot must survive rather than be
		// overwritten by the defaults.
		Game.Start(restart: true);
		Assert.Equal("G01", PlayerPrefs.GetString("Hero2_SummonList00"));
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
