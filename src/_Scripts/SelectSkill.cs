/*
 * Builds the skill selection list from the selected profile's skill levels and handles picking
 * skills into a slot group. Start makes one button for each skill whose level is not "-1" and
 * labels it with a summed damage figure. Pressing a button shows that skill in the slot group's
 * info panel and tries to add it to a slot; if it is added, the button is locked. Refresh sets
 * each button's layer from the tab host's current tab and locks buttons marked inSlot. Start
 * builds the button list, so it must run before Refresh, GetSelectedItemByKey or LockAllButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SelectSkill : SelectPanel 
{
	private List<SelectButton> selectButtons;
	[SerializeField] private GameObject 			selectButtonObject;
	[SerializeField] private SlotGroupControl 	slotGroupControl;
	
	// Use this for initialization
	public void Start ()
	{
		TitleKey = "txt_SelectSkill";
		uiTabHost = NGUITools.FindInParents<UITabHost>(gameObject);
		
	    var userProfileManager = Manager.UserProfileManager;
				
		selectButtons = new List<SelectButton>();
		
		{
			// The loop runs over a new dictionary copied from SPLevel, not over the profile's own
			// dictionary.
			var skillLevels = new Dictionary<string, ObjectLevelDefinition>(userProfileManager.GetSelectedProfile().SPLevel);
			var spConfig = Manager.SpConfig;
			foreach (KeyValuePair<string,ObjectLevelDefinition> kvp in skillLevels)
			{
				// A level of "-1" means the skill gets no button at all.
				if (kvp.Value.LevelNum != "-1")
				{
					var def = spConfig.GetDefinitionByInternalKey(kvp.Key);
					
					var go = (GameObject)Instantiate(selectButtonObject);
					go.transform.parent = transform;
					go.transform.localScale = Vector3.one;
					
					var selectButton = go.GetComponentInChildren<SelectButton>();
					selectButton.pressHandler = SelectButtonPressed;
					selectButton.SetupButton(def);
					selectButton.SetupButton(def);
										
					//calculate total dmg of skill (by summing dmg that are not 0)
					float dmg = 0f;
					// The damage figure uses the level's damage value at index i times the
					// definition's hit count at the same index, so KEY_ATTACK_HIT_COUNT must be at
					// least as long as KEY_ATTACK_DAMAGE. For example, damages 10 and 20 with hit
					// counts 2 and 1 give 10*2 + 20*1 = 40. float.Parse throws if either value is
					// not numeric.
					for(int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i++)
					{
						if(kvp.Value.HasAttribute(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]))
						{
							dmg += float.Parse(kvp.Value.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) *float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
						}
					}
					
					//set label to the sum of dmg
					selectButton.Labels[0].text = dmg.ToString();
					
					selectButtons.Add(selectButton);
				}
			}
		}
		
							
		gameObject.GetComponent<UITable>().Reposition();
		Refresh();
	}
	
	/* Check if there is at least one skill in the slot
	 * This function is called when user clicks next button
	 * if no skill is in the slot, the next button would not act
	 * and would display an error message
	*/
	public override bool ValidateSelectPage()
	{
		// With no selected slot keys, a warning popup is shown and false is returned so the caller
		// does not advance.
		if (slotGroupControl.GetSelectedSlotKeyList().Count < 1)
		{
			Localization loc = Localization.instance;
			var hash = new Hashtable();
			hash.Add("Title", 			loc.Get("txt_SelectSkill"));
			hash.Add("Message", 		loc.Get("txt_WarnSelectSkill"));
			hash.Add("OKButtonLabel", 	" ");
			hash.Add("CloseButtonVisible", "False");
			hash.Add("CancelButtonVisible", "False");
			hash.Add("PopupIcon", 		"icon_caution"); 
			string id = ((int)PopupType.Massage).ToString();
			var def = new Definition(id);
			def.AttributeMap = hash;
			
			Manager.PopupManager.ShowPopup(null, def);	
			//play caution sound
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);
			return false;
			
		}
		else
			return true;
	}
	
	public override void Refresh()
	{
		int curLayer = 2;
		// The layer stays 2 unless a current tab exists and its panel is named "Skill", in which
		// case the "UI" layer is used.
		if(uiTabHost.CurrentTab != null && uiTabHost.CurrentTab.Panel.name == "Skill")
			curLayer = LayerMask.NameToLayer("UI");
		foreach (SelectButton selectButton in selectButtons)
		{			
			selectButton.gameObject.layer = curLayer;
			
			if (selectButton.inSlot)
				selectButton.LockButton(true);
			else
				selectButton.LockButton(false);
				
		}
	}
	
	/// <summary>
	/// Linear search that returns the first button whose Def.Key matches, or null if none does.
	/// </summary>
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
		// The info panel is shown even when AddToSlot returns false; in that case the button stays
		// unlocked.
		if (slotGroupControl.AddToSlot(selectButton.Def))
		{
			selectButton.inSlot = true;
			selectButton.LockButton(true);
			Debug.Log("add to slot "+selectButton.Def.Key);
		}
	}
}
