/*
 * Shows one selectable cell of a table: SetupCell fills its icon, stat labels, MP cost, "new"
 * marker and quantity from a Definition, and LockCell greys it out. Clicks arrive through the
 * UIButtonEventDispatcher hooked up in Start. An unlocked cell marks itself selectInSlot and
 * passes itself to clickHandler. After selectInSlot is set, or when the quantity is zero,
 * LockCell(false) does nothing, so a chosen or used-up cell stays locked.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectTableCell : MonoBehaviour 
{
	private const string KEY_SPRITE_NAME_HEAL = "icon_heal";
	
	public delegate void ClickCellHandler(SelectTableCell sender);
	public ClickCellHandler clickHandler;
	
	[SerializeField] private Transform infoPanel;
	[SerializeField] private UISprite background;
	[SerializeField] private UISprite iconBackground;
	[SerializeField] private UISprite hpIcon;
	[SerializeField] private UISprite attackIcon;
	[SerializeField] private UILabel hpLabel;
	[SerializeField] private UILabel attackLabel;
	[SerializeField] private UILabel mpLabel;
	[SerializeField] private UISprite mpLabelBG;
	[SerializeField] private UILabel qtyLabel;
	[SerializeField] private UIImageButton selectButton;
	[SerializeField] private UILabel newLabel;	
	
	private Definition def;
	
	/// <summary>
	/// When locked, sprites take lockColor and labels take unlockColor at half brightness.
	/// </summary>
	public Color lockColor = new Color(0.5f,0.5f,0.5f,1);
	public Color unlockColor = Color.white;
	public int cellId;
	public bool isLocked;
	public bool selectInSlot;
	/// <summary>
	/// Holds -1 when there is no qty attribute or no qtyLabel; 0 means used up and keeps the cell
	/// locked.
	/// </summary>
	public int itemQty;
	
	public Definition Def
	{
		get{ return def;}
		set{ def = value;}	
	}
	
	void Start()
	{
		// If the button has no dispatcher, clicks never reach HandleSelectButtonClick.
		UIButtonEventDispatcher buttonEvent = selectButton.GetComponent<UIButtonEventDispatcher>();
		if (buttonEvent != null)
		{	
			buttonEvent.ClickHandler += HandleSelectButtonClick;
		}	
	}
	
	
	
	public void SetupCell(Definition def, int cellId, ClickCellHandler clickDelegate)
	{
		this.cellId = cellId;
		this.def = def;
		clickHandler = clickDelegate;
		
		//setup icon
		selectButton.normalSprite = def.GetAttributeValue("icon");
		// All three button states share the icon sprite, so the icon does not change on hover or
		// press.
		selectButton.hoverSprite = selectButton.normalSprite;
		selectButton.pressedSprite = selectButton.normalSprite;
		selectButton.target.spriteName = selectButton.normalSprite;
		
		//setup stat
		if (attackLabel && attackIcon) 
		{
			if (def.AttributeMap["upgradeIcon"] != null) 
			{
				attackIcon.spriteName = def.GetAttributeValue("upgradeIcon");
			}
			
			// Only the first present source is shown: the attribute named by upgradeAttribute,
			// then attackDamage, powerAtkDamage, rangeAtkDamage, and finally rangeHeal, which also
			// switches the icon to the heal sprite.
			if (def.AttributeMap["upgradeAttribute"] != null && 
				def.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null) 
			{
				attackLabel.text = def.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
			} 
			else if (def.AttributeMap["attackDamage"] != null) 
			{
				attackLabel.text = def.GetAttributeValue("attackDamage");
			} 
			else if (def.AttributeMap["powerAtkDamage"] != null) 
			{
				attackLabel.text = def.GetAttributeValue("powerAtkDamage");
			}
			else if (def.AttributeMap["rangeAtkDamage"] != null) 
			{
				attackLabel.text = def.GetAttributeValue("rangeAtkDamage");
			}
			else if(def.AttributeMap["rangeHeal"] != null)
			{
				attackIcon.spriteName = KEY_SPRITE_NAME_HEAL;
				attackLabel.text = def.GetAttributeValue("rangeHeal");
			}
		}
		
		if (hpIcon && hpLabel && def.AttributeMap["maxLife"] != null) 
		{
			hpLabel.text = def.GetAttributeValue("maxLife");
		}
		
		//setup mp cost
		if (mpLabel && def.AttributeMap["requireMP"] != null) 
		{
			mpLabel.text = def.GetAttributeValue("requireMP");
		}
		
		//setup new label
		if (newLabel) {
			UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
			// The "new" label is shown when unlockLevel equals the stage level of the profile's
			// last stage and that level is not 1. For example, stage level 5 and unlockLevel "5"
			// show it. int.Parse throws on non-numeric text.
			int dungeonId = userProfile.GetLastDungeon();
			int stageId = userProfile.GetLastStage(dungeonId);
			int userLvl = Manager.DungeonConfig.GetStageLevel(dungeonId, stageId);

			if (userLvl != 1 && def.AttributeMap["unlockLevel"] != null && 
				int.Parse(def.GetAttributeValue("unlockLevel")) == userLvl) 
			{
				newLabel.enabled = true;
			} 
			else 
			{
				newLabel.enabled = false;
			}
		}
		
		//setup item qty
		if (qtyLabel && def.AttributeMap["qty"] != null) 
		{
			itemQty = 0;
			// qty is unboxed directly as int. A value of zero or less shows "X0" and locks the
			// cell. The entry is then removed from the shared map, so a later SetupCell with the
			// same Definition takes the else branch and sets itemQty to -1.
			if((int)def.AttributeMap["qty"] > 0)
			{
				itemQty = (int)def.AttributeMap["qty"];				
			}
			else
			{
				LockCell(true);
			}
			qtyLabel.text = "X" + itemQty;
			def.AttributeMap.Remove("qty");
		} 
		else 
		{
			itemQty = -1;
		}
		
		// In the bonus stage dungeon, the cell's info panel is hidden.
		if(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon == LevelConfiguration.DUNGEON_BOUNS_STAGE)
		{
			infoPanel.gameObject.SetActiveRecursively(false);
		}
	}
	
	
	public void LockCell(bool isLock)
	{
		// Locking always applies, but unlocking is refused for chosen or depleted cells.
		if (! isLock && selectInSlot)
			return;
		if (! isLock && itemQty == 0)
			return;
		
		isLocked = isLock;
		Color color = isLocked?lockColor:Color.white;
		Color colorFading = isLocked?unlockColor * 0.5f:unlockColor;
		
		background.color = color;
		iconBackground.color = color;
		iconBackground.transform.localPosition = new Vector3(0,0,1);
		selectButton.target.color = color;
		if (hpLabel)
			hpLabel.color = colorFading;
		if (hpIcon)
			hpIcon.color = color;
		
		if(attackLabel)
			attackLabel.color = colorFading;
		if (attackIcon)
			attackIcon.color = color;
		if(mpLabel)
			mpLabel.color = color;
		if(mpLabelBG)
			mpLabelBG.color = color;
		if (qtyLabel)
			qtyLabel.color = colorFading;
		
	}
	
	private void HandleSelectButtonClick(GameObject sender)
	{
		// Locked cells ignore clicks. selectInSlot is set even when no handler or definition is
		// present.
		if (isLocked)
			return;
		
		selectInSlot = true;
		if (clickHandler!=null && def!=null)
		{
			clickHandler(this);
		}
	}	
}
