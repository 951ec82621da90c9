/*
 * Builds one select button for each summon unit in the profile's army levels, labels it with the
 * level's upgrade attribute, and lays the buttons out in a table. A press shows the unit's info
 * and, if SlotGroupControl accepts it, marks the button slotted and locks it. Refresh puts the
 * buttons on the UI layer only while the Ally tab is current, and it relocks the slotted ones.
 */
using UnityEngine;
using System.Collections.Generic;
public class SelectAlly : SelectPanel
{
	private List<SelectButton> selectButtons;
	[SerializeField] private GameObject 			selectButtonObject;
	[SerializeField] private SlotGroupControl 	slotGroupControl;

	public void Start ()
	{
		TitleKey = "txt_SelectAlly";
		uiTabHost = NGUITools.FindInParents<UITabHost>(gameObject);

		selectButtons = new List<SelectButton>();
		var armyConfig = Manager.ArmyUnitConfig;
		foreach (KeyValuePair<string,ObjectLevelDefinition> kvp in Manager.UserProfileManager.GetSelectedProfile().AllArmyLevel)
		{
			// Units at level "-1", and keys the army config does not hold, are skipped.
			if (kvp.Value.LevelNum == "-1" || !armyConfig.IsUnitKey(kvp.Key))
				continue;
			var def = armyConfig.GetDefinitionByInternalKey(kvp.Key);
			if ((string)def.AttributeMap["unitType"] != "SummonUnit")
				continue;

			var go = (GameObject)Instantiate(selectButtonObject);
			go.transform.parent = transform;
			// Setting the parent keeps the world transform, so the local scale is reset to keep
			// the prefab's size.
			go.transform.localScale = Vector3.one;

			var selectButton = go.GetComponentInChildren<SelectButton>();
			selectButton.pressHandler = SelectButtonPressed;
			selectButton.SetupButton(def);
			//label shows the upgraded attribute of the unit's level
			selectButton.Labels[0].text = kvp.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
			selectButtons.Add(selectButton);
		}

		// The table is laid out once, after every button has been added.
		gameObject.GetComponent<UITable>().Reposition();
		Refresh();
	}

	public override void Refresh()
	{
		// Layer 2 is Unity's built-in Ignore Raycast layer, so buttons of a tab that is not
		// current take no clicks.
		int curLayer = 2;
		if(uiTabHost.CurrentTab != null && uiTabHost.CurrentTab.Panel.name == "Ally")
			curLayer = LayerMask.NameToLayer("UI");
		foreach (SelectButton selectButton in selectButtons)
		{
			selectButton.gameObject.layer = curLayer;
			selectButton.LockButton(selectButton.inSlot);
		}
	}

	public SelectButton GetSelectedItemByKey(string itemKey)
	{
		foreach (SelectButton selectButton in selectButtons)
		{
			if(selectButton.Def.Key == itemKey)
			{
				return selectButton;
			}
		}
		return null;
	}

	public void LockAllButton(bool isLock)
	{
		foreach (SelectButton selectButton in selectButtons)
		{
			selectButton.LockButton(isLock);
		}
	}

	public void SelectButtonPressed(SelectButton selectButton)
	{
		slotGroupControl.InfoPanel.setupInfo(selectButton.Def);
		slotGroupControl.InfoPanel.showInfo(true);
		// The info panel is shown even when the slot refuses the unit.
		if (slotGroupControl.AddToSlot(selectButton.Def))
		{
			selectButton.inSlot = true;
			selectButton.LockButton(true);
		}
	}
}
