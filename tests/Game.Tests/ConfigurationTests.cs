/*
 * Checks the data configurations after Game.Start. The Manager's GameConfig object carries them
 * all as components, each must report its definitions loaded, and a few queries must return the
 * keys found in the shipped files. The parser test feeds DefinitionParser literal XML, and the
 * item test checks how ItemConfiguration splits its items. Keys turns any definition collection
 * into a sorted key list, so assertions do not depend on load order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ixrinia.belrivik.Data;
using Xunit;

// The configurations load the shipped data files as the Manager view wires them, and answer what their callers rely on.
public class ConfigurationTests
{
	/// <summary>
	/// Each element is cast to Definition, so a collection of anything else throws
	/// InvalidCastException. The ordinal sort puts "SPSlotLimit" before "mpGeneratorLevel" because
	/// upper-case letters sort first.
	/// </summary>
	static List<string> Keys(IEnumerable definitions)
	{
		return definitions.Cast<Definition>().Select(d => d.Key).OrderBy(k => k, StringComparer.Ordinal).ToList();
	}

	[Fact]
	public void EveryConfigurationOfTheManagerViewLoadsItsFileAndAnswersItsCallers()
	{
		Game.Start();
		Configuration[] configs = Manager.GameConfig.gameObject.GetComponents<Configuration>();
		// Adding or removing a configuration component changes this count.
		Assert.Equal(11, configs.Length);
		// The type name is the failure message, so a failure names the configuration that did not
		// load.
		Assert.All(configs, c => Assert.True(c.DefinitionsLoaded, c.GetType().Name));
		Assert.True(Manager.DungeonConfig.GetTotalDungeons() > 0);
		Assert.True(Manager.LevelConfig.GetLevel(1, 1).HasNextWave());
		Assert.Equal(new[] { "SPSlotLimit", "mpGeneratorLevel", "summonSlotLimit" }, Keys(Manager.GameConfig.SupportList).ToArray());
		// Any exception type passes; only the message must carry the unknown key.
		Exception e = Assert.ThrowsAny<Exception>(() => Manager.GameConfig.GetDefinitionByInternalKey("nothing"));
		Assert.Contains("nothing", e.Message);
	}

	// A data file may begin with an XML declaration; an object without child objects holds none; child objects verify in turn.
	[Fact]
	public void TheParserReadsADeclaredFileCountsNoChildrenAndVerifiesChildObjects()
	{
		DefinitionParser parser = new DefinitionParser().ParseObject("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<object name=\"gifts\"><object name=\"1\"><object name=\"ItemGift\"/></object></object>");
		Assert.Equal(1, parser.GetTotalChildren());
		parser.VerifyCheck();
		Assert.Equal(0, new DefinitionParser().ParseObject("<object name=\"gifts\"/>").GetTotalChildren());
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
}
