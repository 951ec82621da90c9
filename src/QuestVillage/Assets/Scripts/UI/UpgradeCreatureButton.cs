/*
 * Extends the upgrade button with health and attack readouts. After the base refresh decides the
 * lock state, it hides both stats for locked buttons. Otherwise it fills them from the current
 * level's row, or from the definition itself when the level is -1. A missing health value slides
 * the attack icon and text to the health slot's x position, and the attack value falls back
 * through a fixed list of attributes.
 */
using UnityEngine;

/// <summary>
/// Script to be attached to a creature upgrade button object.	
/// </summary>

public class UpgradeCreatureButton : UpgradeButton
{
	[SerializeField]
	private UISprite healthIcon;
	
	[SerializeField]
	private UILabel healthText;
	
	[SerializeField]
	private UISprite atkIcon;

	[SerializeField]
	private UILabel atkText;
	
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, 
		Configuration config, Definition def,  int currentLevel)
	{
		base.SetupButton(buttonOwner, type, config, def, currentLevel);
	}
	
	public override void RefreshButton()
	{
		// Runs first because it sets isLocked, which decides below whether stats are shown at all.
		base.RefreshButton();
		
		// locked
		if(isLocked)
		{
			healthIcon.enabled = false;
			healthText.enabled = false;
			
			atkIcon.enabled = false;
			atkText.enabled = false;
			
			return;
		}
		
		// Re-enabled here because an earlier refresh may have hidden them.
		healthIcon.enabled = true;
		healthText.enabled = true;
		
		atkIcon.enabled = true;
		atkText.enabled = true;
				
		if(def.AttributeMap["upgradeIcon"] != null)
		{
			atkIcon.spriteName = def.GetAttributeValue("upgradeIcon");
		}

		if(currentLevel != -1)
		{			
			ObjectLevelDefinition levelDef = config.GetSpecificLevel(def.Key, currentLevel);
			
			string levelVal = levelDef.GetAttributeValue("maxLife");
			
			// Missing maxLife hides health and moves the attack pair to the health x positions, so
			// the remaining stat fills the first slot.
			if(levelVal == null)
			{
				healthIcon.enabled = false;
				healthText.enabled = false;
					
				Vector3 shift = atkIcon.transform.localPosition;
				shift.x = healthIcon.transform.localPosition.x;
				atkIcon.transform.localPosition = shift;
				
				shift = atkText.transform.localPosition;
				shift.x = healthText.transform.localPosition.x;
				atkText.transform.localPosition = shift;
			}
			else
			{
				healthText.text = levelVal;
			}
			
			// Attack value priority: the attribute named by the definition's upgradeAttribute,
			// then attackDamage, rangeAtkDamage, and rangeHeal with a heal icon; if none exists,
			// the attack pair is hidden.
			if(def.AttributeMap["upgradeAttribute"] != null && levelDef.GetAttributeValue( (string)def.AttributeMap["upgradeAttribute"]) != null)
			{
				atkText.text = levelDef.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
			}
			else if (levelDef.GetAttributeValue("attackDamage") != null)
			{
				atkText.text = levelDef.GetAttributeValue("attackDamage");
			}
			else if (levelDef.GetAttributeValue("rangeAtkDamage") != null)
			{
				atkText.text = levelDef.GetAttributeValue("rangeAtkDamage");
			}
			else if (levelDef.GetAttributeValue("rangeHeal") != null)
			{
				atkIcon.spriteName = "icon_heal";
				atkIcon.MakePixelPerfect();
				atkText.text = levelDef.GetAttributeValue("rangeHeal");
			}
			else
			{
				atkIcon.enabled = false;
				atkText.enabled = false;
			}
		}
		else
		{
			// template unit
			if(def.AttributeMap["maxLife"] != null)
			{
				healthText.text = def.GetAttributeValue("maxLife");							
			}
			else
			{
				healthIcon.enabled = false;
				healthText.enabled = false;

				Vector3 shift = atkIcon.transform.localPosition;
				shift.x = healthIcon.transform.localPosition.x;
				atkIcon.transform.localPosition = shift;
				
				shift = atkText.transform.localPosition;
				shift.x = healthText.transform.localPosition.x;
				atkText.transform.localPosition = shift;
			}
			
			// Template units read stats straight from the definition, with damage as the last
			// attack fallback and no heal case.
			if(def.AttributeMap["attackDamage"] != null)
			{
				atkText.text = def.GetAttributeValue("attackDamage");	
			}
			else if (def.AttributeMap["rangeAtkDamage"] != null)
			{
				atkText.text = def.GetAttributeValue("rangeAtkDamage");	
			}
			else if(def.AttributeMap["damage"] != null)
			{
				atkText.text = def.GetAttributeValue("damage");
			}
			else
			{
				atkIcon.enabled = false;
				atkText.enabled = false;
			}
		}

		//adjust position to align if one of the icon is missing
		UISprite existIcon=null;
		UILabel existLabel = null;
		
		// The Unity object test fails only for an unassigned or destroyed sprite; a sprite
		// disabled above still passes, so this realignment depends on a missing reference, not on
		// visibility.
		if (!atkIcon)
		{
			existIcon = healthIcon;
			existLabel = healthText;
		}
		else	if (!healthIcon)
		{
			existIcon = atkIcon;
			existLabel = atkText;
		}
		
		//adjust position of existing one, if the other is null
		if (existIcon != null && existLabel != null)
		{
			// Sets fixed local x values of -40 for the icon and 20 for the label, keeping y and z.
			existIcon.transform.localPosition = new Vector3(-40,existIcon.transform.localPosition.y,existIcon.transform.localPosition.z);
			existLabel.transform.localPosition = new Vector3(20,existLabel.transform.localPosition.y,existLabel.transform.localPosition.z);
		}
		
	}
}
