/*
 * Lists the items the player can take into a game, and labels each button with its remaining
 * stock. PVE offers the pre-game items flagged for PVE, with their before-game counts; PVP offers
 * the in-game items, with their in-game counts. Items already in slots are subtracted from the
 * stock. A press slots one item and lowers its count, and SlotButtonPress gives one back. Refresh
 * locks buttons that are slotted or out of stock, and puts them on the UI layer only while the
 * Item tab is current.
 */
using UnityEngine;
using System.Collections.Generic;
public class SelectItem : SelectPanel
{
	private List<SelectButton> selectButtons;
	private Dictionary<string, int> itemQty;
	[SerializeField] private GameObject 			selectButtonObject;
	[SerializeField] private SlotGroupControl 	slotGroupControl;

	public void Start ()
	{
		TitleKey = "txt_SelectItem";
		uiTabHost = NGUITools.FindInParents<UITabHost>(gameObject);

		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		ItemConfiguration config = Manager.ItemConfig;
		itemQty = new Dictionary<string, int>();
		List<string> slotKeys = profile.ActivatedItem;
		if (profile.GameMode == GamePlayMode.PVE)
		{
			foreach (Definition def in config.BeforeItemList)
			{
				if ((string)def.AttributeMap[ItemConfiguration.KEY_IS_PVE] == "1")
					itemQty.Add(def.Key, profile.BeforeGameItemQty[def.Key]);
			}
		}
		else
		{
			foreach (Definition def in config.GetPVPInGameItemList())
				itemQty.Add(def.Key, profile.InGameItemQty[def.Key]);
			// In PVP the slotted keys are SlotItemKey[1] from index 4 on, so seven keys give the
			// last three.
			slotKeys = profile.SlotItemKey[1].GetRange(4, profile.SlotItemKey[1].Count - 4);
		}
		//items already in the slots are taken from the stock
		foreach (string key in slotKeys)
		{
			// Only offered items are counted down, and a key slotted twice is subtracted twice.
			if (itemQty.ContainsKey(key))
				itemQty[key]--;
		}

		selectButtons = new List<SelectButton>();
		foreach (string key in itemQty.Keys)
		{
			var go = (GameObject)Instantiate(selectButtonObject);
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;

			var selectButton = go.GetComponentInChildren<SelectButton>();
			selectButton.pressHandler = SelectButtonPressed;
			selectButton.SetupButton(config.GetDefinitionByInternalKey(key));
			selectButton.Labels[0].text = "X" + itemQty[key];
			selectButtons.Add(selectButton);
		}

		gameObject.GetComponent<UITable>().Reposition();
		Refresh();
	}

	public override void Refresh()
	{
		// Layer 2 is Unity's Ignore Raycast layer, so buttons of a tab that is not current take no
		// clicks.
		int curLayer = 2;
		if(uiTabHost.CurrentTab != null && uiTabHost.CurrentTab.Panel.name == "Item")
			curLayer = LayerMask.NameToLayer("UI");
		foreach (SelectButton selectButton in selectButtons)
		{
			selectButton.gameObject.layer = curLayer;
			// A button locks when it is slotted or when its stock is zero or below.
			selectButton.LockButton(selectButton.inSlot || itemQty[selectButton.Def.Key] <= 0);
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
		// The stock is checked first, so an item with no stock never reaches AddToSlot.
		if (itemQty[selectButton.Def.Key] > 0 && slotGroupControl.AddToSlot(selectButton.Def))
		{
			selectButton.inSlot = true;
			selectButton.LockButton(true);
			SetQty(selectButton, itemQty[selectButton.Def.Key] - 1);
		}
	}

	//the item taken out of a slot goes back to the stock
	public void SlotButtonPress(SlotButton slotButton)
	{
		if (slotButton.Def != null)
		{
			// The returned item's count rises by one; the button's inSlot flag is left as it is.
			SetQty(GetSelectedItemByKey(slotButton.Def.Key), itemQty[slotButton.Def.Key] + 1);
		}
	}

	private void SetQty(SelectButton selectButton, int qty)
	{
		itemQty[selectButton.Def.Key] = qty;
		selectButton.Labels[0].text = "X" + qty;
	}
}
