using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ixrinia.belrivik.Data;
using Xunit;

// The configurations load the shipped data files as the Manager view wires them, and answer what their callers rely on.
public class ConfigurationTests
{
	static List<string> Keys(IEnumerable definitions)
	{
		return definitions.Cast<Definition>().Select(d => d.Key).OrderBy(k => k, StringComparer.Ordinal).ToList();
	}

	static Hashtable Children(Configuration config) { return config.DefParser.GetChildObjectMap(); }

	[Fact]
	public void EveryConfigurationOfTheManagerViewLoadsItsFileAndAnswersItsCallers()
	{
		Game.Start();
		Configuration[] configs = Manager.GameConfig.gameObject.GetComponents<Configuration>();
		Assert.Equal(11, configs.Length);
		Assert.All(configs, c => Assert.True(c.DefinitionsLoaded, c.GetType().Name));
		Assert.True(Manager.DungeonConfig.GetTotalDungeons() > 0);
		Assert.True(Manager.LevelConfig.GetLevel(1, 1).HasNextWave());
		Assert.Equal(new[] { "SPSlotLimit", "mpGeneratorLevel", "summonSlotLimit" }, Keys(Manager.GameConfig.SupportList).ToArray());
		Exception e = Assert.ThrowsAny<Exception>(() => Manager.GameConfig.GetDefinitionByInternalKey("nothing"));
		Assert.Contains("nothing", e.Message);
	}

	[Fact]
	public void ALevelThatADefinitionDoesNotHoldHasNoAttributesAndAMissingAttributeItsDefault()
	{
		Game.Start();
		GameConfiguration game = Manager.GameConfig;
		Assert.Equal(3f, float.Parse(game.GetDefinitionByInternalKey("game").GetAttributeValue("summonCoolDownTime")));
		ObjectLevelDefinition level = game.GetSpecificLevel("mpGeneratorLevel", 2);
		Assert.Equal("2", level.LevelNum);
		Assert.Equal("100", level.GetAttributeValue("capacity"));
		Assert.Equal("7", level.GetAttributeValue("missing", 7));
		Assert.Equal("-1", game.GetSpecificLevel("SPSlotLimit", -1).LevelNum);
		Assert.Null(game.GetSpecificLevel("SPSlotLimit", -1).GetAttributeValue("size"));
		Assert.ThrowsAny<Exception>(() => new DefinitionParser().ParseObject("<level name=\"1\"/>"));
	}

	[Fact]
	public void ItemConfigurationSplitsItemsByTypeAndMode()
	{
		Game.Start();
		ItemConfiguration items = Manager.ItemConfig;
		Assert.Equal(new[] { "CI01", "CI02", "CI03", "CI04" }, Keys(items.GetSharedInGameItemList()).ToArray());
		Assert.Equal(new[] { "RI01" }, Keys(items.GetPVEInGameItemList()).ToArray());
		Assert.Equal(new[] { "CI05" }, Keys(items.GetPVPInGameItemList()).ToArray());
		Assert.Equal(new[] { "BI01" }, Keys(items.BeforeItemList).ToArray());
		Assert.Equal(new[] { "Coins" }, Keys(items.CoinItemList).ToArray());
		Assert.Equal(new[] { "CI03" }, Keys(items.GetItemListByUnlockLevel(3)).ToArray());
		Assert.Equal(9, items.GetItemList().Count);
	}

	[Fact]
	public void GiftsPackagesAndAchievementsLoad()
	{
		Game.Start();
		GiftConfiguration gifts = Manager.GiftConfig;
		Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, gifts.DailyRewardGift.Cast<Definition>().Select(d => d.Key).ToArray());
		Assert.NotNull(gifts.GetDefinitionByInternalKey("8").ChildObjectMap["ItemGift"]);

		PackageConfiguration packages = Manager.PackageConfig;
		Assert.Equal(9, packages.GetPackageList().Count);
		Assert.Equal(new[] { "package1", "package2", "package3", "package4", "package5", "package6" }, Keys(packages.GetGemPackageList()).ToArray());
		Assert.Equal(new[] { "package7", "package8", "package9" }, Keys(packages.GetCoinPackageList()).ToArray());
		Assert.Equal(0.99f, float.Parse(packages.GetDefinitionByInternalKey("package1").GetAttributeValue("price").Substring(3)));

		Assert.Equal(new[] { "ach_dungeon1", "ach_dungeon2" }, Keys(Manager.AchConfig.CompleteMapList).ToArray());
	}

	[Fact]
	public void TutorialSectionsLeadToTheEnd()
	{
		Game.Start();
		TutorialConfiguration tutorial = Manager.TutorialConfig;
		int section = 1;
		for (int visited = 0; visited < 20; visited++)
		{
			ArrayList list = tutorial.GetTutorialListBySection(section);
			Definition last = (Definition)list[list.Count - 1];
			Assert.All(list.Cast<Definition>(), d => Assert.True(d.HasAttribute("message") && d.HasAttribute("nextButtonLabel")));
			if (last.HasAttribute("endTutorial")) return;
			section = int.Parse(last.GetAttributeValue("nextSection"));
		}
		Assert.Fail("the tutorial has no end");
	}

	[Fact]
	public void ShippedDataFilesReferToEachOther()
	{
		Game.Start();
		Hashtable units = Children(Manager.ArmyUnitConfig), levels = Children(Manager.LevelConfig), dungeons = Children(Manager.DungeonConfig), env = Children(Manager.EnvUnitConfig);
		foreach (string key in new[] { "Hero1", "Hero2", "Hero3", "B01", "B02", "B03", "G01", "G02", "G03", "G04", "E01", "T01", "T02", "T10" })
			Assert.True(units.ContainsKey(key), key);
		foreach (Definition level in levels.Values)
		{
			Assert.NotNull(((Definition)level.ChildObjectMap["level_setting"]).GetAttributeValue("defaultMP"));
			foreach (WaveLevelDefinition wave in ((Definition)level.ChildObjectMap["wave"]).WaveArray.Values)
				foreach (string unit in wave.UnitKey)
					Assert.NotNull(((Definition)units[unit]).GetAttributeValue("attackType"));
		}
		foreach (Definition dungeon in dungeons.Values.Cast<Definition>().Where(d => d.Key.StartsWith("dungeon")))
			foreach (string level in ((Definition)dungeon.ChildObjectMap["levelConfig"]).AttributeMap.Values)
				Assert.True(levels.ContainsKey("level" + int.Parse(level).ToString("000")), level);
		foreach (string level in ((Definition)((Definition)dungeons["ExtraStages"]).ChildObjectMap["levelConfig"]).AttributeMap.Values)
			Assert.True(levels.ContainsKey(level), level);
		Assert.Equal(dungeons.Count - 1, ((Definition)env["U01"]).LevelArray.Count);
		foreach (Definition sp in Children(Manager.SpConfig).Values)
			Assert.Equal("Hero", ((Definition)units[sp.GetAttributeValue("owner")]).GetAttributeValue("unitType"));
	}
}
