/*
 * On scene start, compares the level of the player's last-played stage with the level the profile
 * last announced. When the stage level is higher, it records and saves the new level and, unless
 * the level is 1, starts a coroutine that shows one unlock popup. The coroutine checks unlock
 * sources in a fixed order: summon units, environment units, skills for the selected hero, items,
 * then auto heroes. It builds the popup's attribute map from the first definition found and
 * enables the matching "new" label. Reaching stage level 3, 5 or 7 also reports an action through
 * M2Wrapper on every Start.
 */
using UnityEngine;
using System.Collections;

public class UnlockWatcher : MonoBehaviour 
{
	private UserProfile userProfile;

	private int currentLevel;
	/// <summary>
	/// Stage level already handled for unlock notices; it is read from the profile and written
	/// back, so a level already recorded does not trigger the popup again.
	/// </summary>
	private int unlockNoteLevel;
	
	/// <summary>
	/// Indexed by unlockType - 1, so types 1 to 5 map to slots 0 to 4 in the order given beside
	/// this field.
	/// </summary>
	[SerializeField]
	private UILabel[] newLabels; // 0 spwanUnit 1 spawnEnv 2 hero 3 SP 4 Item

	// Use this for initialization
	void Start () 
	{  
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		
		int selectedDungeon = userProfile.GetLastDungeon();
		int selectedStage = userProfile.GetLastStage(selectedDungeon);
  	    currentLevel = Manager.DungeonConfig.GetStageLevel(selectedDungeon , selectedStage);
		
		unlockNoteLevel = userProfile.UnlockNotificationLevel;
		
		// A popup is considered only when the stage level is above the stored one; for example,
		// stored 4 and current 5 stores 5, while current 4 does nothing here.
		if(unlockNoteLevel < currentLevel)
		{
			// Level 1 is still recorded and saved below, but never gets a popup.
			if(currentLevel != 1)
			{
				// Stopping by name first keeps a second run of the string-started coroutine from
				// overlapping an earlier one.
				StopCoroutine("ShowUnlockPopup");
				StartCoroutine("ShowUnlockPopup");
			}
			
			// Saved before the delayed popup appears, so the level counts as handled even if the
			// coroutine ends up showing nothing.
			userProfile.UnlockNotificationLevel = currentLevel;
			userProfile.SaveUserProfile();
		}
		
		// Runs regardless of the notification check, so these actions are reported every time
		// Start sees one of these levels.
		switch(currentLevel)
		{
			case 3:
				Manager.M2Wrapper.CompleteAction("ReachedLvl3");
				break;
			case 5:
				Manager.M2Wrapper.CompleteAction("ReachedLvl5");
				break;
			case 7:
				Manager.M2Wrapper.CompleteAction("ReachedLvl7");
				break;
		}
	}
	
	IEnumerator ShowUnlockPopup()
	{
		yield return new WaitForSeconds(0.3f); // animation hiccup
		
		Hashtable attMap = new Hashtable();
		// Stays 0 unless a branch fills the map: 1 creature, 2 environment, 3 hero, 4 skill, 5
		// item; only values above 0 lead to a popup.
		int unlockType = 0;
		Localization loc = Localization.instance;
		
		// se 1
		System.Collections.ArrayList summonUnitList = Manager.ArmyUnitConfig.GetSummonUnitListByUnlockLevel(currentLevel);
		
		// Only the first definition in each list is shown, even when a level unlocks several.
		if(summonUnitList.Count > 0)
		{
			if(((Definition)summonUnitList[0]).AttributeMap["icon"] != null)
			{
				attMap.Add("Image", ((Definition)summonUnitList[0]).GetAttributeValue("icon"));
				attMap.Add("ImageScale", "114,114");
				
				if(((Definition)summonUnitList[0]).AttributeMap["name"] != null)
				{
					attMap.Add("ImageText", loc.Get( ((Definition)summonUnitList[0]).GetAttributeValue("name") ) );
				}
				else
				{
					attMap.Add("ImageText", loc.Get("txt_UnlockCreature"));
				}

				if(((Definition)summonUnitList[0]).AttributeMap["Description"] != null)
				{
					attMap.Add("Message", loc.Get(((Definition)summonUnitList[0]).GetAttributeValue("Description")));
				}

				unlockType = 1;
			}
			else
			{
				// Yielding a value does not end the coroutine: it resumes on the next frame with
				// unlockType still 0, skips the remaining sources and shows nothing.
				yield return false;	
			}
		}
		else
		{
			// env
			System.Collections.ArrayList envUnitList = Manager.EnvUnitConfig.GetEnvUnitListByUnlockLevel(currentLevel);
			
			if(envUnitList.Count > 0)
			{
				if(((Definition)envUnitList[0]).AttributeMap["icon"] != null)
				{
					attMap.Add("Image", ((Definition)envUnitList[0]).GetAttributeValue("icon"));
					attMap.Add("ImageScale", "114,114");
				
					if(((Definition)envUnitList[0]).AttributeMap["name"] != null)
					{
						attMap.Add("ImageText", loc.Get( ((Definition)envUnitList[0]).GetAttributeValue("name") ) );
					}
					else
					{
						attMap.Add("ImageText", loc.Get("txt_UnlockCreature"));
					}

					if(((Definition)envUnitList[0]).AttributeMap["Description"] != null)
					{
						attMap.Add("Message", loc.Get(((Definition)envUnitList[0]).GetAttributeValue("Description")));
					}

				unlockType = 2;
				}
				else
				{
					yield return false;	
				}
			}
			else
			{
				// se 3
				string owner = Manager.UserProfileManager.GetSelectedHero();
				
				System.Collections.ArrayList skillUnitList = Manager.SpConfig.GetSpUnitListByUnlockLevel(owner , currentLevel); // owner
				
				if(skillUnitList.Count > 0)
				{
					if(((Definition)skillUnitList[0]).AttributeMap["icon"] != null)
					{
						attMap.Add("Image", ((Definition)skillUnitList[0]).GetAttributeValue("icon"));
						attMap.Add("ImageScale", "114,114");

						if(((Definition)skillUnitList[0]).AttributeMap["name"] != null)
						{
							attMap.Add("ImageText", loc.Get(((Definition)skillUnitList[0]).GetAttributeValue("name")));
						}
						else
						{
							attMap.Add("ImageText", loc.Get("txt_UnlockSP"));
						}

						if(((Definition)skillUnitList[0]).AttributeMap["Description"] != null)
						{
							attMap.Add("Message", loc.Get(((Definition)skillUnitList[0]).GetAttributeValue("Description")));
						}

					    unlockType = 4;
					}
					else
					{
						yield return false;
					}
				}
				else
				{
					// se 5
					System.Collections.ArrayList itemUnitList = Manager.ItemConfig.GetItemListByUnlockLevel(currentLevel);
					
					if(itemUnitList.Count > 0)
					{
						if(((Definition)itemUnitList[0]).AttributeMap["icon"] != null)
						{
							attMap.Add("Image", ((Definition)itemUnitList[0]).GetAttributeValue("icon"));
							attMap.Add("ImageScale", "114,114");

							if(((Definition)itemUnitList[0]).AttributeMap["name"] != null)
							{
								attMap.Add("ImageText", loc.Get(((Definition)itemUnitList[0]).GetAttributeValue("name")));
							}
							else
							{
								attMap.Add("ImageText", loc.Get("txt_UnlockItem"));
							}


							if(((Definition)itemUnitList[0]).AttributeMap["Description"] != null)
							{
								attMap.Add("Message", loc.Get(((Definition)itemUnitList[0]).GetAttributeValue("Description")));
							}

						    unlockType = 5;
						}
						else
						{
							yield return false;	
						}
					}
					else
					{
						// se 6
						string heroKey = Manager.UserProfileManager.GetSelectedHero();
						Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
						
						string autoHeroKey = string.Empty;
						// -1 means no auto hero matches; the three checks run in order, so if
						// several share this level the last match, B03, wins.
						unlockType = -1;

						if(heroDef.AttributeMap["unlockB01"] != null)
						{
							// int.Parse throws on a non-integer attribute, which stops the
							// coroutine before any popup.
							int lockLevel = int.Parse( heroDef.GetAttributeValue("unlockB01") );

							if(currentLevel == lockLevel)
							{
								unlockType = 3;
								autoHeroKey = "B01";
							}
						}

						if(heroDef.AttributeMap["unlockB02"] != null)
						{
							int lockLevel = int.Parse( heroDef.GetAttributeValue("unlockB02") );

							if(currentLevel == lockLevel)
							{
								unlockType = 3;
								autoHeroKey = "B02";
							}
						}

						if(heroDef.AttributeMap["unlockB03"] != null)
						{
							Debug.Log ("ShowUnlockPopup - unlockMage");
							int lockLevel = int.Parse( heroDef.GetAttributeValue("unlockB03") );

							if(currentLevel == lockLevel)
							{
								unlockType = 3;
								autoHeroKey = "B03";
							}
						}

						if(unlockType != -1)
						{
							Definition autoHeroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(autoHeroKey);
							
							attMap.Add("Image", autoHeroDef.GetAttributeValue("icon"));
							attMap.Add("ImageScale", "114,114");

							if(autoHeroDef.AttributeMap["name"] != null)
							{
								attMap.Add("ImageText", loc.Get(autoHeroDef.GetAttributeValue("name")));
							}
							else
							{
								attMap.Add("ImageText", loc.Get("txt_UnlockHero"));
							}


							if(autoHeroDef.AttributeMap["Description"] != null)
							{
								attMap.Add("Message", loc.Get(autoHeroDef.GetAttributeValue("Description")));
							}
						}
					}
				}
			}
		}
		
		// Reached only when one branch set a positive type and filled Image and ImageText.
		if(unlockType > 0)
		{
			attMap.Add("OKButtonLabel", " ");

			attMap.Add("Title", loc.Get("txt_Unlock"));
			attMap.Add("OKButtonPosition", "268,0");
								
			// The popup definition is keyed by the numeric value of the Unlock popup type.
			string typeKey = ((int)PopupType.Unlock).ToString();
			Definition msgDef = new Definition(typeKey);
			msgDef.AttributeMap = attMap;
							
			Manager.PopupManager.ShowPopup(null, msgDef);

			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Unlock);

			// Guards the label index: with five labels, type 5 uses slot 4 and any larger type is
			// skipped.
			if(unlockType < newLabels.Length+1)
			{
				newLabels[unlockType - 1].enabled = true;
			}
		}
	}
}
