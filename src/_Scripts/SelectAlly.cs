using UnityEngine;
using System.Collections.Generic;
public class SelectAlly : SelectPanel
{
	[SerializeField] private GameObject 			selectButtonObject;
	[SerializeField] private SlotGroupControl 	slotGroupControl;
	public void Start ()
	{
		TitleKey = "txt_SelectAlly";
		uiTabHost = NGUITools.FindInParents<UITabHost>(gameObject);

		var armyConfig = Manager.ArmyUnitConfig;
		foreach (KeyValuePair<string,ObjectLevelDefinition> kvp in Manager.UserProfileManager.GetSelectedProfile().AllArmyLevel)
		{
			if (kvp.Value.LevelNum == "-1" || !armyConfig.IsUnitKey(kvp.Key))
				continue;
			var def = armyConfig.GetDefinitionByInternalKey(kvp.Key);
			if ((string)def.AttributeMap["unitType"] != "SummonUnit")
				continue;

			var selectButton = AddButton(selectButtonObject, def, SelectButtonPressed);
			//label shows the upgraded attribute of the unit's level
			selectButton.Labels[0].text = kvp.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"] ?? "attackDamage");
		}

		gameObject.GetComponent<UITable>().Reposition();
		Refresh();
	}

	public override void Refresh()
	{
		RefreshButtons("Ally", selectButton => selectButton.inSlot);
	}

	public void SelectButtonPressed(SelectButton selectButton)
	{
		slotGroupControl.InfoPanel.setupInfo(selectButton.Def);
		slotGroupControl.InfoPanel.showInfo(true);
		if (slotGroupControl.AddToSlot(selectButton.Def))
		{
			selectButton.inSlot = true;
			selectButton.LockButton(true);
		}
	}
}
