/*
 * Special-attack upgrade button that shows one damage figure for the skill. A level of -1 reads
 * level 1's data and prefers values on the definition itself, while any other level reads that
 * level's data. Either path uses "upgradeAttribute" when it resolves, and otherwise sums damage
 * times hit count. Unlike the hero button, it refreshes itself as soon as setup finishes.
 */
using UnityEngine;

public class UpgradeSPButton : UpgradeButton
{
	public UISprite atkIcon;
	public UILabel atkText;
	
	public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel)
	{
		base.SetupButton(buttonOwner, type, config, def, currentLevel);
		
		RefreshButton();
	}
	
	public override void RefreshButton()
	{
		base.RefreshButton();
		
		if (isLocked)
		{
			atkIcon.enabled = false;
			atkText.text = " ";
		}
		else
		{
			atkIcon.enabled = true;
			
			// The icon sprite is changed only when the definition names an "upgradeIcon".
			// Otherwise the prefab's sprite stays.
			if (def.AttributeMap["upgradeIcon"] != null)
			{
				atkIcon.spriteName = def.GetAttributeValue("upgradeIcon");
			}

			float damage = 0;
			if (currentLevel != -1)
			{
				ObjectLevelDefinition objectDef = config.GetSpecificLevel(def.Key, currentLevel);

				if (def.AttributeMap["upgradeAttribute"]!=null && objectDef.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null)
				{
				    damage = float.Parse(objectDef.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]));
				}
				else
				{
					// Damage values come from the level, while hit counts come from the
					// definition, paired by array index.
					for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i++)
					{
						if (objectDef.HasAttribute(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]))
						{
							damage += float.Parse(objectDef.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
						}
					}
				}
			}
			else
			{
				ObjectLevelDefinition objectDef = config.GetSpecificLevel(def.Key, 1);
				
				string attributeValue = null;
				
				// For a level of -1, the value named by "upgradeAttribute" is looked up on the
				// definition first, then on the level-1 data.
				if (def.AttributeMap["upgradeAttribute"]!=null)
				{
					if (def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] != null)
					{
						attributeValue = def.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
					}
					else if (objectDef.HasAttribute((string)def.AttributeMap["upgradeAttribute"]))
					{
						attributeValue = objectDef.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
					}
				}
				
				if (def.AttributeMap["upgradeAttribute"]!=null && attributeValue != null)
				{
				    damage = float.Parse(attributeValue);
				}
				else
				{
					// In this fallback, both the damages and the hit counts come from the
					// definition's own attributes.
					for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i++)
					{
						if (def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] != null)
						{
							damage += float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
						}
					}
				}
			}
			
			atkText.text = damage.ToString();
		}
		
		// The icon and text are moved to x = -40 and x = 20 on every refresh, locked or not.
		if (atkIcon != null && atkText != null)
		{
			atkIcon.transform.localPosition = new Vector3(-40.0f, atkIcon.transform.localPosition.y, atkIcon.transform.localPosition.z);
			atkText.transform.localPosition = new Vector3(20.0f, atkText.transform.localPosition.y, atkText.transform.localPosition.z);
		}
	}
}
