/*
 * Runs the pre-game selection screen as a sequence of tabs: allies, skills, then items (PVE) or
 * PVP items. ReloadSlot builds a row of slots from the profile's saved keys. ReloadTable builds
 * choosable cells from the profile's levels or item counts. LockAllSelectedCell then locks cells
 * already in a slot, and Start and every tab change run these in that order. Clicking a cell fills
 * an empty slot, clicking a slot empties it, and the table locks when no slot is empty. Back and
 * Next save the tab's slots before moving.
 */
using ExitGames.Client.Photon.LoadBalancing;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Control all the elements that use on the selection scene.
/// </summary>
public class SelectionController : MonoBehaviour
{
	/// <summary>
	/// Seconds for the PVP countdown; it is both the tween's start value and its duration.
	/// </summary>
	private const float COUNT_DOWN_LIMIT = 10.0f;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel stageLabel;

	[SerializeField]
	private UILabel countDownMessage;

	[SerializeField]
	private SlotController slotController;

    [SerializeField]
    private Transform scrollPanel;

    [SerializeField]
    private Transform slidePanel;

    [SerializeField]
    private SelectTableController scrollTableController;

    [SerializeField]
    private SelectTableController slideTableController;

    /// <summary>
    /// The table the screen works with. In PVE, Start swaps in the scroll or slide table; other
    /// modes keep the one assigned in the scene.
    /// </summary>
    [SerializeField]
    private SelectTableController tableController;

    [SerializeField]
	private UIButtonEventDispatcher backButtonDispatcher;

	[SerializeField]
	private UIButtonEventDispatcher nextButtonDispatcher;

    [SerializeField]
    private InfoPanel infoPanel;

    /// <summary>
    /// Public so the starting tab can be set in the scene. Its enum name is appended to
    /// "txt_Select" to form the title key, so Skill gives "txt_SelectSkill".
    /// </summary>
    public SelectionTab currentTab = SelectionTab.Ally;

    private UserProfile currentProfile;

    /// <summary>
    /// Level data for the current dungeon and stage; its PresetType decides which tabs are locked.
    /// </summary>
    private LevelDefinition stageDef;

	private bool isCompleteCountDown;

	private void Start()
	{
		currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		titleLabel.text = Localization.instance.Get("txt_Select" + System.Enum.GetName(typeof(SelectionTab), currentTab));

		int stageIndex = Manager.DungeonConfig.GetStageLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage);
		stageDef = Manager.LevelConfig.GetLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage);

        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
        {
            // The bonus dungeon uses the slide table and shows the level's localized name. Other
            // PVE dungeons use the scroll table and show the stage number.
            if (currentProfile.CurrentDungeon == LevelConfiguration.DUNGEON_BOUNS_STAGE)
            {
                tableController = slideTableController;
                slideTableController.CalculateTableWidth();
                slidePanel.gameObject.SetActiveRecursively(true);
                scrollPanel.gameObject.SetActiveRecursively(false);
                stageLabel.text = Localization.instance.Get(stageDef.LevelSetting["name"]);
            }
            else
            {
                tableController = scrollTableController;
                slidePanel.gameObject.SetActiveRecursively(false);
                scrollPanel.gameObject.SetActiveRecursively(true);
                stageLabel.text = Localization.instance.Get("txt_StageNum") + " " + stageIndex;
            }
        }
        else
        {
            // Non-PVE modes hide the stage label and leave both panels and the table as they are
            // in the scene.
            stageLabel.enabled = false;
        }

		if (backButtonDispatcher != null)
		{
			backButtonDispatcher.ClickHandler += HandleBackButtonClick;
		}

		if (nextButtonDispatcher != null)
		{
			nextButtonDispatcher.ClickHandler += HandleNextButtonClick;
		}

		// Order matters: LockAllSelectedCell looks up a cell for each slot, so both the slots and
		// the table must exist first.
		ReloadSlot();
		ReloadTable();
		LockAllSelectedCell();
		// A full slot row locks every cell so nothing more can be added.
		if (slotController.emptySlotCount == 0)
		{
			tableController.LockAllCells();
            Debug.Log("emptySlotCount:" + slotController.emptySlotCount);
		}


		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
		{
			// The countdown starts only inside a joined two-player room with enough PVP points.
			// iTween then calls UpdateCountDown on each step and CompleteCountDown once it reaches
			// zero after COUNT_DOWN_LIMIT seconds.
			if (Manager.PhotonNetworkManager.State == ClientState.Joined &&
				Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2 &&
				Manager.UserProfileManager.EnoughPvpPoint())
			{
				iTween.ValueTo(gameObject, iTween.Hash("from", COUNT_DOWN_LIMIT,
													"to", 0,
													"time", COUNT_DOWN_LIMIT,
													"easetype", iTween.EaseType.linear,
													"onupdate", "UpdateCountDown",
													"oncomplete", "CompleteCountDown")
								);
			}
		}
	}

	private void Update()
	{
		// Escape closes the top popup first, and acts as the back button only when no popup is
		// showing.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PopupManager manager = Manager.PopupManager;
			if (manager.IsShowing)
			{
				manager.HideLastPopup();
			}
			else
			{
				HandleBackButtonClick(null);
			}
		}
	}

    /// <summary>
    /// True only when the stage has an entry for presetKey set to Config or RandomSelect. A missing
    /// entry or any other preset leaves the tab editable.
    /// </summary>
    private bool IsLockedTab(string presetKey)
    {
        Preset preset;
        if (stageDef.PresetType.TryGetValue(presetKey, out preset))
        {
            if (preset == Preset.Config || preset == Preset.RandomSelect)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Marks the cell for each filled slot as selected and locks it, so the same definition can't
	/// be added twice. It expects the table to hold a cell for every slot's definition.
	/// </summary>
	private void LockAllSelectedCell()
	{
        foreach (Slot slot in slotController.slotList)
        {
            if (slot.Def != null)
            {
                SelectTableCell cell = tableController.FindCellWithDef(slot.Def);
                cell.selectInSlot = true;
                cell.LockCell(true);
            }
        }
    }

	/// <summary>
	/// Builds table cells for the current tab and applies the preset lock. A locked ally or skill
	/// tab locks both slots and cells; item tabs are never locked here.
	/// </summary>
	private void ReloadTable()
	{
        List<Definition> cellKeyList = new List<Definition>();
        bool isLocked = false;
		switch (currentTab)
		{
			case SelectionTab.Ally:
				cellKeyList = getAllyCellDefinitionList();
                if(IsLockedTab("army"))
                {
                    isLocked = true;
                }
                break;
			case SelectionTab.Skill:
                cellKeyList = getSkillCellDefinitionList();
                if (IsLockedTab("skill"))
                {
                    isLocked = true;
                }
                break;
            case SelectionTab.Item:
            case SelectionTab.PVPItem:
                cellKeyList = getItemCellDefinitionList();
                break;
            default:
				break;
		}

		tableController.AddCells(currentTab, cellKeyList, HandlerCellClicked);
		// The slots receive the lock state on every reload, not only when locked.
		slotController.LockAllCells(isLocked);
		if (isLocked)
		{
			tableController.LockAllCells();
		}
	}

	/// <summary>
	/// Rebuilds the slot row for the current tab from the profile's saved keys. slotLimit sets how
	/// many slots appear, and slots beyond the saved keys start empty.
	/// </summary>
	private void ReloadSlot()
	{
        List<Definition> slotKeyList = new List<Definition>();
        List<string> selectedKey = new List<string>();
        // Defaults for any tab the switch doesn't list: the army config, no saved keys and one
        // slot.
        int slotLimit = 1;
        Configuration config = Manager.ArmyUnitConfig;
        switch (currentTab)
		{
			case SelectionTab.Ally:
                config = Manager.ArmyUnitConfig;
                selectedKey = currentProfile.SelectedArmy;
                // A preset tab gets exactly one slot per saved key, so no empty slot is left to
                // fill; otherwise the profile's limit applies.
                if (IsLockedTab("army"))
                {
                    slotLimit = currentProfile.SelectedArmy.Count;
                }
                else
                {
                    slotLimit = currentProfile.SummonLimit;
                }
				break;
			case SelectionTab.Skill:
                config = Manager.SpConfig;
                selectedKey = currentProfile.SelectedSP;
                if (IsLockedTab("skill"))
                {
                    slotLimit = currentProfile.SelectedSP.Count;
                }
                else
                {
                    slotLimit = currentProfile.SpSlotLimit;
                }
                break;
            case SelectionTab.PVPItem:
                config = Manager.ItemConfig;
                // PVP items live in the profile's second slot list. The save step writes the
                // shared in-game item keys ahead of the chosen ones, and this read skips the first
                // four entries. GetRange needs at least four entries; six keys give the last two
                // in four slots, two of them empty.
                List<string> slotKey = currentProfile.SlotItemKey[1];
                selectedKey = slotKey.GetRange(4, slotKey.Count - 4);
                slotLimit = 4;
                break;
            case SelectionTab.Item:
                config = Manager.ItemConfig;
                selectedKey = currentProfile.ActivatedItem;
                slotLimit = 1;
                break;
        }

        slotKeyList = getSlotDefinitionList(config, selectedKey, slotLimit);
        slotController.AddSlots(slotKeyList, HandlerSlotClicked);
    }

    /// <summary>
    /// Returns exactly slotLimit entries: saved keys in order, then nulls for empty slots, and keys
    /// beyond slotLimit are dropped. A limit of 3 with keys [a] gives [def of a, null, null].
    /// </summary>
    private List<Definition> getSlotDefinitionList(Configuration config, List<string> selectedKeys, int slotLimit)
    {
        List<Definition> slotDef = new List<Definition>();
        for (int i = 0; i < slotLimit; i++)
        {
            if (i > selectedKeys.Count - 1)
            {
                slotDef.Add(null);
            }
            else
            {
                slotDef.Add(config.GetDefinitionByInternalKey(selectedKeys[i]));
            }
        }
        return slotDef;
    }

    /// <summary>
    /// Lists summon units the profile has a level for, copying each level's stats onto the unit
    /// definition. Entries with LevelNum "-1" are left out, as are non-unit keys and units whose
    /// unitType isn't SummonUnit.
    /// </summary>
    private List<Definition> getAllyCellDefinitionList()
    {
        List<Definition> cellDef = new List<Definition>();
        // Iterates a copy of the profile's level dictionary.
        Dictionary<string, ObjectLevelDefinition> activatedArmyLevel = new Dictionary<string, ObjectLevelDefinition>(currentProfile.AllArmyLevel);
        Configuration config = Manager.ArmyUnitConfig;
        foreach (KeyValuePair<string, ObjectLevelDefinition> item in activatedArmyLevel)
        {
            if (item.Value.LevelNum != "-1" && Manager.ArmyUnitConfig.IsUnitKey(item.Key))
            {
                Definition def = config.GetDefinitionByInternalKey(item.Key);

                if ((string)def.AttributeMap["unitType"] != "SummonUnit")
                {
                    continue;
                }

                string attrVal = string.Empty;
                // Only the first stat present is copied: the attribute named by upgradeAttribute,
                // else attackDamage, else rangeAtkDamage, else rangeHeal. maxLife is copied
                // separately whenever the level has it.
                if (def.AttributeMap["upgradeAttribute"] != null && item.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null)
                {
                    Debug.Log("getAllyCellDefinitionList:" + def.AttributeMap["upgradeAttribute"] + " " + item.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]));
                    attrVal = item.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
                    // A null lookup means the key is absent, so it is added; otherwise the value
                    // is overwritten.
                    if (def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] == null)
                    {
                        def.AttributeMap.Add((string)def.AttributeMap["upgradeAttribute"], attrVal);
                    }
                    else
                    {
                        def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] = attrVal;
                    }
                }
                else if (item.Value.GetAttributeValue("attackDamage") != null)
                {
                    attrVal = item.Value.GetAttributeValue("attackDamage");
                    if (def.AttributeMap["attackDamage"] == null)
                    {
                        def.AttributeMap.Add("attackDamage", attrVal);
                    }
                    else
                    {
                        def.AttributeMap["attackDamage"] = attrVal;
                    }
                }
                else if (item.Value.GetAttributeValue("rangeAtkDamage") != null)
                {
                    attrVal = item.Value.GetAttributeValue("rangeAtkDamage");
                    if (def.AttributeMap["rangeAtkDamage"] == null)
                    {
                        def.AttributeMap.Add("rangeAtkDamage", attrVal);
                    }
                    else
                    {
                        def.AttributeMap["rangeAtkDamage"] = attrVal;
                    }
                }
                else if (item.Value.GetAttributeValue("rangeHeal") != null)
                {
                    attrVal = item.Value.GetAttributeValue("rangeHeal");
                    if (def.AttributeMap["rangeHeal"] == null)
                    {
                        def.AttributeMap.Add("rangeHeal", attrVal);
                    }
                    else
                    {
                        def.AttributeMap["rangeHeal"] = attrVal;
                    }
                }

                if (item.Value.GetAttributeValue("maxLife") != null)
                {
                    attrVal = item.Value.GetAttributeValue("maxLife");
                    if (def.AttributeMap["maxLife"] == null)
                    {
                        def.AttributeMap.Add("maxLife", attrVal);
                    }
                    else
                    {
                        def.AttributeMap["maxLife"] = attrVal;
                    }
                }
                cellDef.Add(def);
            }
        }
        return cellDef;
    }

    /// <summary>
    /// Lists every skill whose level is not "-1", writing its level values onto the skill
    /// definition.
    /// </summary>
    private List<Definition> getSkillCellDefinitionList()
    {
        List<Definition> cellDef = new List<Definition>();
        Dictionary<string, ObjectLevelDefinition> activatedSkillLevel = new Dictionary<string, ObjectLevelDefinition>(currentProfile.SPLevel);
        Configuration config = Manager.SpConfig;
        foreach (KeyValuePair<string, ObjectLevelDefinition> item in activatedSkillLevel)
        {
            if (item.Value.LevelNum != "-1")
            {
                Definition def = config.GetDefinitionByInternalKey(item.Key);

                float attrVal = 0;
                if (def.AttributeMap["upgradeAttribute"] != null && item.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null)
                {
                    // The upgrade value is parsed as a float and stored back as text, so an
                    // unparsable value throws.
                    attrVal = float.Parse(item.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]));
                    if (def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] == null)
                    {
                        def.AttributeMap.Add((string)def.AttributeMap["upgradeAttribute"], attrVal.ToString());
                    }
                    else
                    {
                        def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] = attrVal.ToString();
                    }
                }
                else
                {
                    // Without an upgrade attribute, each damage key the definition carries becomes
                    // level damage times the definition's hit count at the same index. Damage "20"
                    // with hit count "3" gives "60". KEY_ATTACK_DAMAGE and KEY_ATTACK_HIT_COUNT
                    // are read as parallel arrays.
                    for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i++)
                    {
                        if (def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] != null)
                        {
                            attrVal = float.Parse(item.Value.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
                            if (def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] == null)
                            {
                                def.AttributeMap.Add(Manager.SpConfig.KEY_ATTACK_DAMAGE[i], attrVal.ToString());
                            }
                            else
                            {
                                def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] = attrVal.ToString();
                            }
                        }
                    }
                }
                cellDef.Add(def);
            }
        }
        return cellDef;
    }

    /// <summary>
    /// Builds item cells carrying a "qty" attribute. In PVE these are the before-game items allowed
    /// in PVE; in other modes they are the PVP in-game items with their in-game quantities.
    /// </summary>
    private List<Definition> getItemCellDefinitionList()
    {
        List<Definition> cellDef = new List<Definition>();
        ItemConfiguration config = Manager.ItemConfig;
        Dictionary<string, int> selectableItem = new Dictionary<string, int>();
        

        if (currentProfile.GameMode == GamePlayMode.PVE)
        {
            AddBeforeGameToSelectableList(selectableItem, currentProfile.GameMode);

            // Each already activated item lowers its shown quantity by one, so a count of 3 with
            // the item active once shows 2.
            foreach (string key in currentProfile.ActivatedItem)
            {
                if (selectableItem.ContainsKey(key))
                {
                    selectableItem[key]--;
                }
            }
        }
        else
        {
            Dictionary<string, int> currentItemQty = new Dictionary<string, int>(currentProfile.InGameItemQty);
            List<Definition> sharedItemDef = config.GetPVPInGameItemList().ArrayToList();
            for (int i = 0; i < sharedItemDef.Count; i++)
            {
                // Every PVP in-game item key must be in InGameItemQty, or the dictionary lookup
                // throws.
                selectableItem.Add(sharedItemDef[i].Key, currentItemQty[sharedItemDef[i].Key]);
            }
        }

        foreach (KeyValuePair<string, int> item in selectableItem)
        {
            Definition def = config.GetDefinitionByInternalKey(item.Key);
            if (def.AttributeMap["qty"] == null)
            {
                // The quantity is stored as an int, not as text.
                def.AttributeMap.Add("qty", item.Value);
            }
            else
            {
                def.AttributeMap["qty"] = item.Value;
            }
            cellDef.Add(def);
        }
        return cellDef;
    }

    /// <summary>
    /// Adds each before-game item whose "PVE" or "PVP" attribute, chosen by gameMode, equals "1",
    /// with its quantity from BeforeGameItemQty. Each key must be present there, and Add throws if
    /// the key is already in selectableItem.
    /// </summary>
    private void AddBeforeGameToSelectableList(Dictionary<string, int> selectableItem, GamePlayMode gameMode)
    {
        string gamePlayMode = gameMode == GamePlayMode.PVE ? "PVE" : "PVP";
        List<Definition> beforeItemDef = Manager.ItemConfig.BeforeItemList.ArrayToList();
        for (int i = 0; i < beforeItemDef.Count; i++)
        {
            if (((string)beforeItemDef[i].AttributeMap[gamePlayMode]) == "1")
            {
                selectableItem.Add(beforeItemDef[i].Key, currentProfile.BeforeGameItemQty[beforeItemDef[i].Key]);
            }
        }
    }

    /// <summary>
    /// Writes the current tab's slot keys back to the profile and saves them. Locked ally and skill
    /// tabs are skipped, so their preset choice stays.
    /// </summary>
    private void SaveSlotToProfile()
	{
		List<string> selectedKey = slotController.GetSelectedSlotKeyList();

		switch (currentTab)
		{
			case SelectionTab.Ally:
                if (!IsLockedTab("army"))
                {
                    Debug.Log("SaveSlotToProfile:Ally");
                    currentProfile.SelectedArmy = selectedKey;
                    currentProfile.SaveSelectedArmy();
                }
				break;
			case SelectionTab.Skill:
                if (!IsLockedTab("skill"))
                {
                    Debug.Log("SaveSlotToProfile:Skill");
                    currentProfile.SelectedSP = selectedKey;
                    currentProfile.SaveSelectedSP();
                }
                break;
            case SelectionTab.Item:
                Debug.Log("SaveSlotToProfile:Item");
                currentProfile.ActivatedItem = selectedKey;
                currentProfile.SaveUsedItem();
                break;
            case SelectionTab.PVPItem:
                Debug.Log("SaveSlotToProfile:PVPItem");

                // The stored list is the shared in-game item keys followed by the selected ones,
                // which is the layout ReloadSlot reads back.
                List<string> ingame = new List<string>();
                List<Definition> inGameDef = Manager.ItemConfig.GetSharedInGameItemList().ArrayToList();
                for (int i = 0; i < inGameDef.Count; i++)
                {
                    ingame.Add(inGameDef[i].Key);
                }
                ingame.AddRange(selectedKey);
                currentProfile.SlotItemKey[1] = ingame;
                currentProfile.SaveSlotItemKey();
                break;
		}
	}

	#region Events handler

	private void HandlerSlotClicked(Slot sender)
	{
        // Emptying a slot hides the info panel and unmarks its cell. Unselected cells reopen while
        // any slot is empty.
        infoPanel.showInfo(false);

        SelectTableCell cell = tableController.FindCellWithDef(sender.Def);
		if (cell != null)
		{
			cell.selectInSlot = false;
		}
		slotController.ClearSlot(sender);
		if (slotController.emptySlotCount > 0)
		{
			tableController.UnlockAllUnselectedCells();
		}
	}

    private void HandlerCellClicked(SelectTableCell sender)
	{
        // Shows the clicked cell's info and puts its definition into an empty slot, then locks the
        // table once the slots are full.
        infoPanel.setupInfo(sender.Def);
        infoPanel.showInfo(true);
      
        slotController.AddToEmptySlot(sender.Def);
		if (slotController.emptySlotCount == 0)
		{
			tableController.LockAllCells();
		}
	}

	private void HandleBackButtonClick(GameObject sender)
	{
		// Saves first so the tab's choices survive the switch. From Ally it leaves the screen;
		// otherwise it steps one tab back and rebuilds the slots, table and title.
		SaveSlotToProfile();
		switch (currentTab)
		{
			case SelectionTab.Ally:
				//back to stage selection screen.
				CompleteSelectInPVP();
				// Leaving returns immediately, so nothing below rebuilds the screen.
				Manager.SceneManager.OnClickBack();
				return;
			case SelectionTab.Skill:
				currentTab = SelectionTab.Ally;
				break;
            case SelectionTab.Item:
            case SelectionTab.PVPItem:
                currentTab = SelectionTab.Skill;
                break;
		}
		// Old slots are removed before ReloadSlot adds the new tab's set.
		slotController.RemoveAllSlots();
        ReloadSlot();
		ReloadTable();
		LockAllSelectedCell();
		if (slotController.emptySlotCount == 0)
		{
			tableController.LockAllCells();
		}
		titleLabel.text = Localization.instance.Get("txt_Select" + System.Enum.GetName(typeof(SelectionTab), currentTab));
        
    }

	private void HandleNextButtonClick(GameObject sender)
	{
        // Saves the tab, then steps forward: Ally to Skill, then Skill to Item in PVE or to
        // PVPItem in any other mode. Either item tab continues to the next scene.
        infoPanel.showInfo(false);

        SaveSlotToProfile();
		switch (currentTab)
		{
			case SelectionTab.Ally:
				currentTab = SelectionTab.Skill;
				LockAllSelectedCell();
				break;
			case SelectionTab.Skill:
                if (currentProfile.GameMode == GamePlayMode.PVE)
                {
                    currentTab = SelectionTab.Item;
                }
                else
                {
                    currentTab = SelectionTab.PVPItem;
                }
				LockAllSelectedCell();
				break;
            case SelectionTab.Item:
                Manager.SceneManager.OnClickContinue();
                return;
            case SelectionTab.PVPItem:
                CompleteSelectInPVP();
                Manager.SceneManager.OnClickContinue();
                return;
			default:
				break;
		}
        ReloadSlot();
        ReloadTable();
		LockAllSelectedCell();
		if (slotController.emptySlotCount == 0)
		{
			tableController.LockAllCells();
		}
		titleLabel.text = Localization.instance.Get("txt_Select" + System.Enum.GetName(typeof(SelectionTab), currentTab));
	}

	/// <summary>
	/// In PVP it continues and moves to WaitingStartGame only while the state is WaitingSetup, so a
	/// repeat call does nothing there. FakePVP always sets both states and continues, and PVE does
	/// nothing.
	/// </summary>
	private void CompleteSelectInPVP()
	{
		switch (Manager.UserProfileManager.GetSelectedProfile().GameMode)
		{
			case GamePlayMode.PVP:
				if (Manager.NetworkEventManager.StartGameState == StartGameState.WaitingSetup)
				{
					Manager.SceneManager.OnClickContinue();
					Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
				}
				break;
			case GamePlayMode.FakePVP:
				Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
				Manager.NetworkEventManager.ClientStartState = StartGameState.WaitingStartGame;
				Manager.SceneManager.OnClickContinue();
				break;
		}

	}

	#endregion Events handler

	private void UpdateCountDown(float value)
	{
	}

	public void CompleteCountDown()
	{
		// Countdown end forces Next for the current tab. Next already runs the completion from
		// PVPItem, so it is called here only for the other tabs.
		isCompleteCountDown = true;
		SelectionTab current = currentTab;
		HandleNextButtonClick(gameObject);
		if (current != SelectionTab.PVPItem)
		{
			CompleteSelectInPVP();
		}
	}
}
