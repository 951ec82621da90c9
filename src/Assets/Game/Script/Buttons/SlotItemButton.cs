/*
 * Shows an in-game item with its remaining count, hands presses to ItemControl and, on a use,
 * starts the shared cool down, refreshes the count and tells slotItemHandler.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker.Actions;

public class SlotItemButton : MonoBehaviour, IComparable
{
	public delegate void SlotItemHandler(string itemKey);

	[SerializeField] UIFilledImageButton filledButton;

	public SlotItemHandler slotItemHandler;
	// a tutorial item: pressing it only tells slotItemHandler
	public bool demoItem;

	string itemKey;
	bool disabled;
	ItemControl itemControl;

	public UIFilledImageButton FilledButton
	{
		get{return filledButton;}
	}

	public string ItemKey
	{
		get{return itemKey;}
	}

	public ItemControl ItemControl
	{
		get{return itemControl;}
		set{itemControl=value;}
	}

	public int CompareTo(object obj)
	{
		// Ordinal by object name, so "Slot10" sorts before "Slot2".
		return string.CompareOrdinal(name, ((SlotItemButton)obj).name);
	}

	public void SetupButton(Definition itemDef)
	{
		itemKey = itemDef.Key;
		filledButton.SetIcon(itemDef.GetAttributeValue("icon"));
		filledButton.TriggerButton(false);

		int qty = 0;
		// A missing entry leaves qty at 0, which disables the button.
		Manager.UserProfileManager.GetSelectedProfile().InGameItemQty.TryGetValue(itemKey, out qty);
		filledButton.Label.text = demoItem ? string.Empty : qty.ToString();
		DisableButton(!demoItem && qty <= 0);
	}

	public void LockButton()
	{
		// With no key OnClick does nothing.
		itemKey = null;
		filledButton.TriggerButton(false);
		this.gameObject.active = false;
	}

	public void DisableButton(bool disable)
	{
		disabled = disable;
		filledButton.allowPress = !disable;
	}

	void OnClick()
	{
		if(!enabled || disabled || itemKey == null)
		{
			return;
		}
		string key = itemKey;
		// A demo item counts as used without going through ItemControl.
		bool used = demoItem;
		if(!demoItem && itemControl != null && itemControl.PressedItemButton(key))
		{
			used = true;
			UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
			filledButton.TriggerGroupButton(true);
			// Every button in the group cools down for the item's cool down, this one included.
			filledButton.SetGroupFillDuration(itemControl.ItemCoolDown);
			// The count is read after the press, so it shows what ItemControl left.
			filledButton.Label.text = userProfile.InGameItemQty[key].ToString();
			if(userProfile.InGameItemQty[key] <= 0)
			{
				DisableButton(true);
				// Taken out of the group so later group cool downs leave this empty button alone.
				filledButton.RemoveButtonInCoolDownGroup(filledButton);
			}
		}
		if(used && slotItemHandler != null)
		{
			slotItemHandler(key);
		}
	}
}
