using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ixrinia.belrivik.Data;
using Xunit;

// The configurations load the shipped data files as the Manager view wires them, and answer what their callers rely on.
public class ConfigurationTests
{
	public ConfigurationTests() { Engine.Reset(); }

	// As the Manager view: the TextAsset field is set before the component wakes.
	static T Load<T>(Action<T, TextAsset> wire, string file) where T : Configuration
	{
		GameObject go = new GameObject("Config");
		go.SetActive(false);
		T config = go.AddComponent<T>();
		wire(config, (TextAsset)Resources.Load("Config/" + file, typeof(TextAsset)));
		go.SetActive(true);
		Assert.True(config.DefinitionsLoaded);
		return config;
	}

	static List<string> Keys(IEnumerable definitions)
	{
		return definitions.Cast<Definition>().Select(d => d.Key).OrderBy(k => k, StringComparer.Ordinal).ToList();
	}

	static Hashtable Children(string file)
	{
		return new DefinitionParser().ParseObject(((TextAsset)Resources.Load("Config/" + file, typeof(TextAsset))).text).GetChildObjectMap();
	}

	[Fact]
	public void GameConfigurationGivesSupportLevelsAndReportsMissingKeys()
	{
		GameConfiguration game = Load<GameConfiguration>((c, t) => c.gameConfigXmlName = t, "game");
		Assert.Equal(new[] { "SPSlotLimit", "mpGeneratorLevel", "summonSlotLimit" }, Keys(game.SupportList).ToArray());
		Assert.Equal(3f, float.Parse(game.GetDefinitionByInternalKey("game").GetAttributeValue("summonCoolDownTime")));

		ObjectLevelDefinition level = game.GetSpecificLevel("mpGeneratorLevel", 2);
		Assert.Equal("2", level.LevelNum);
		Assert.Equal("100", level.GetAttributeValue("capacity"));
		Assert.Equal("7", level.GetAttributeValue("missing", 7));
		Assert.Equal("-1", game.GetSpecificLevel("SPSlotLimit", -1).LevelNum);
		Assert.Null(game.GetSpecificLevel("SPSlotLimit", -1).GetAttributeValue("size"));

		Exception e = Assert.ThrowsAny<Exception>(() => game.GetDefinitionByInternalKey("nothing"));
		Assert.Contains("nothing", e.Message);
		Assert.ThrowsAny<Exception>(() => new DefinitionParser().ParseObject("<level name=\"1\"/>"));
	}

	[Fact]
	public void ItemConfigurationSplitsItemsByTypeAndMode()
	{
		ItemConfiguration items = Load<ItemConfiguration>((c, t) => c.itemDefinitionXmlName = t, "items");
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
		GiftConfiguration gifts = Load<GiftConfiguration>((c, t) => c.giftDefinitionXMLName = t, "gifts");
		Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, gifts.DailyRewardGift.Cast<Definition>().Select(d => d.Key).ToArray());
		Assert.NotNull(gifts.GetDefinitionByInternalKey("8").ChildObjectMap["ItemGift"]);

		PackageConfiguration packages = Load<PackageConfiguration>((c, t) => c.packageDefinitionXmlName = t, "packages");
		Assert.Equal(9, packages.GetPackageList().Count);
		Assert.Equal(new[] { "package1", "package2", "package3", "package4", "package5", "package6" }, Keys(packages.GetGemPackageList()).ToArray());
		Assert.Equal(new[] { "package7", "package8", "package9" }, Keys(packages.GetCoinPackageList()).ToArray());
		Assert.Equal(0.99f, float.Parse(packages.GetDefinitionByInternalKey("package1").GetAttributeValue("price").Substring(3)));

		AchievementConfiguration achievements = Load<AchievementConfiguration>((c, t) => c.achDefinitionXmlName = t, "achievements");
		Assert.Equal(new[] { "ach_dungeon1", "ach_dungeon2" }, Keys(achievements.CompleteMapList).ToArray());
	}

	[Fact]
	public void TutorialSectionsLeadToTheEnd()
	{
		TutorialConfiguration tutorial = Load<TutorialConfiguration>((c, t) => c.tutorialDefinitionXmlName = t, "tutorials");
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
		Hashtable units = Children("armyunits"), levels = Children("levels"), dungeons = Children("dungeons"), env = Children("envunits");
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
		foreach (Definition sp in Children("specialattacks").Values)
			Assert.Equal("Hero", ((Definition)units[sp.GetAttributeValue("owner")]).GetAttributeValue("unitType"));
	}
}
