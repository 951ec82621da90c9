using UnityEngine;
using System.Collections.Generic;

public abstract class SelectPanel : MonoBehaviour
{
	public string TitleKey;
	protected UITabHost uiTabHost;
	protected List<SelectButton> selectButtons = new List<SelectButton>();

	public virtual bool ValidateSelectPage()
	{
		return true;
	}

	public abstract void Refresh();

	protected SelectButton AddButton(GameObject selectButtonObject, Definition def, SelectButton.PressHandler pressHandler)
	{
		var go = (GameObject)Instantiate(selectButtonObject);
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;

		var selectButton = go.GetComponentInChildren<SelectButton>();
		selectButton.pressHandler = pressHandler;
		selectButton.SetupButton(def);
		selectButtons.Add(selectButton);
		return selectButton;
	}

	//the buttons are on the UI layer only while the panel's tab is the current one
	protected void RefreshButtons(string panelName, System.Predicate<SelectButton> isLocked)
	{
		int curLayer = 2;
		if(uiTabHost.CurrentTab != null && uiTabHost.CurrentTab.Panel.name == panelName)
			curLayer = LayerMask.NameToLayer("UI");
		foreach (SelectButton selectButton in selectButtons)
		{
			selectButton.gameObject.layer = curLayer;
			selectButton.LockButton(isLocked(selectButton));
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
}
