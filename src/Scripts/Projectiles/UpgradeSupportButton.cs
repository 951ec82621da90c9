using UnityEngine;

public class UpgradeSupportButton : UpgradeButton 
{
	/// <summary>
	/// Setups the button.
	/// </summary>
	/// <param name="buttonOwner">The button owner.</param>
	/// <param name="type">The type.</param>
	/// <param name="config">The config.</param>
	/// <param name="def">The def.</param>
	/// <param name="currentLevel">The current level.</param>
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel) 
	{	
		// The base runs first, so this label replaces the one base set. It applies only to the two
		// slot-limit keys.
		base.SetupButton(buttonOwner, type, config, def, currentLevel);
		if (def.Key == "SPSlotLimit" || def.Key == "summonSlotLimit")
		{
			buttonLabel.text = Localization.instance.Get("txt_Buy");
		}
	}

	/// <summary>
	/// Refreshes the button.
	/// </summary>
	public override void RefreshButton () 
	{
		// Adds nothing beyond the base refresh.
		base.RefreshButton();
	}
}
