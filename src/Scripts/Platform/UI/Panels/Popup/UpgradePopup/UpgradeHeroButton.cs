/*
 * Hero upgrade button that adds health and attack readouts to the base UpgradeButton. When the
 * button is unlocked, health comes from the level's "maxLife" value, and attack comes from the
 * definition's "upgradeAttribute" or else from SetupAttackText.
 */
using UnityEngine;

public class UpgradeHeroButton : UpgradeButton
{
	[SerializeField] private UISprite healthIcon;
	[SerializeField] private UILabel healthText;
	[SerializeField] private UISprite atkIcon;
	[SerializeField] private UILabel atkText;
	
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel)
	{
		base.SetupButton(buttonOwner, type, config, def, currentLevel);
	}
	
	public override void RefreshButton()
	{
		base.RefreshButton();
		
		// A locked hero hides both icons and sets the texts to a single space.
		if (isLocked)
		{
			healthIcon.enabled = false;
			atkIcon.enabled = false;
		
			healthText.text = " ";
			atkText.text = " ";
		}
		else
		{
			healthIcon.enabled = true;
			atkIcon.enabled = true;
			
			// The level is raised to at least 1, so a level of 0 or -1 displays level 1's stats.
			currentLevel = Mathf.Max(currentLevel, 1);
			
			ObjectLevelDefinition objectDef;			
			if (currentLevel != -1)
			{
				objectDef = config.GetSpecificLevel(def.Key, currentLevel);
			}
			else
			{
				objectDef = config.GetSpecificLevel(def.Key, 1);
			}

		    healthText.text = objectDef.GetAttributeValue("maxLife");
			
			// Uses "upgradeAttribute" only when the definition names it and this level has a value
			// for it. Otherwise it falls back to the damage lookup below.
			if (def.AttributeMap["upgradeAttribute"]!=null && objectDef.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null)
			{
			    atkText.text = objectDef.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
			}
			else
			{
				SetupAttackText(def, currentLevel);
			}
		}
	}
	
	private void SetupAttackText(Definition def, int level)
	{
		// LevelArray is zero-based, so level n is read at index n-1. A level of 0 is clamped to
		// index 0.
		ObjectLevelDefinition objectDef = (ObjectLevelDefinition)def.LevelArray[Mathf.Max(level-1, 0)];
		
		// Special Attack
		if (config is SpecialAttackConfiguration)
		{
			float damage = 0;
			// KEY_ATTACK_DAMAGE and KEY_ATTACK_HIT_COUNT are read in parallel by index. For
			// example, damages 10 and 5 with hit counts 3 and 2 sum to 40.
			for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i++)
			{
				if (objectDef.HasAttribute(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]))
				{
					damage += float.Parse(objectDef.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
				}
			}
			
			atkText.text = damage.ToString();
		}
		// Hero Attack
		else
		{
			// The first attribute present wins: attackDamage, then rangeAtkDamage, then damage. If
			// none is present, atkText is left unchanged.
			if (objectDef.HasAttribute("attackDamage"))
			{
				atkText.text = objectDef.GetAttributeValue("attackDamage");
			}
			else if (objectDef.HasAttribute("rangeAtkDamage"))
			{
				atkText.text = objectDef.GetAttributeValue("rangeAtkDamage");
			}
			else if (objectDef.HasAttribute("damage"))
			{
				atkText.text = objectDef.GetAttributeValue("damage");
			}
		}
	}
}
