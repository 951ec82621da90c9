/*
 * Prepares the summon bar before play starts. It writes the configured cooldown into the FSM's
 * summonInterval and gives each hero and army button its slot index. From the selected army, each
 * button becomes a unit, an empty slot or a locked slot, and every button is left with its
 * component and collider switched off until SummonControl turns them on. In FakePVP it also
 * removes locked entries from the enemy's army list, so enemy indices point at real units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Game Logic - Main Game")]
	[Tooltip("Setup summon UI")]
	public class SummonSetup : FsmStateAction
	{
		[Tooltip("Find Unit Manager to summon unit")]
		public FsmOwnerDefault UnitManagerObject;
	
		public override void Reset()
		{
		
		}
		
		public override void OnEnter()
		{
			GameObject unitManagerObj = Fsm.GetOwnerDefaultTarget(UnitManagerObject);
			UnitManager unitManager = unitManagerObj.GetComponent<UnitManager>();
			UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
			AutoHeroSummonButton[] heroSummonButtons = GameObject.Find("AutoHeroControl").GetComponentsInChildren<AutoHeroSummonButton>();
			SummonButton[] summonButtons = GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>();
			
			List<SummonButton> combineButtons = new List<SummonButton>(heroSummonButtons);
			combineButtons.AddRange(summonButtons);
			
			Definition gameConfig = Manager.GameConfig.GetDefinitionByInternalKey("game");
			
			FsmFloat summonInterval = Fsm.GetFsmFloat("summonInterval");;
			summonInterval.Value = float.Parse((string)gameConfig.AttributeMap["summonCoolDownTime"], System.Globalization.CultureInfo.InvariantCulture);
	
			List<string> armyList = userProfile.SelectedSummonArmy;
			// A unit in the second slot moves forward when the first is locked: ["Lock", "X", …]
			// becomes ["X", "Lock", …]. The list the profile returned is changed in place.
			if (armyList[0] == "Lock" && armyList[1] != "Lock")
			{
				armyList[0] = armyList[1];
				armyList[1] = "Lock";
			}
			
			for (int i = 0; i < combineButtons.Count; ++i)
			{
				// Both indices start at position i. Locked slots get summonIndex -1, which
				// SummonControl's button refresh skips.
				combineButtons[i].coolDownTimerIndex = i;
				combineButtons[i].summonIndex = i;
				if (i < heroSummonButtons.Length)
				{
					heroSummonButtons[i].CoolDownTimerLimit = summonInterval.Value;
				}
				
				if (armyList[i].Equals("Lock"))
				{
					combineButtons[i].summonIndex = -1;
					
					// Army positions within SummonLimit after the hero buttons show as empty, and
					// every other "Lock" shows as locked. With two hero buttons and a SummonLimit
					// of 3, positions 2 to 4 are empty and position 5 onward is locked.
					if (i >= heroSummonButtons.Length && i < (heroSummonButtons.Length + userProfile.SummonLimit))
					{
						combineButtons[i].EmptyButton();	
					}
					else
					{
						combineButtons[i].LockButton();	
					}
				}
				else
				{
					Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(armyList[i]);
					combineButtons[i].SetupButton(unitDef);
					
					// Hero slots always start enabled, whatever the current spend points.
					if (unitManager.AbleSummonUnit(armyList[i]) || i < heroSummonButtons.Length)
					{
						combineButtons[i].DisableButton(false);
						combineButtons[i].PlayReadyEffect(true);
					}
					else
					{
						combineButtons[i].DisableButton(true);
					}
				}
				
				combineButtons[i].enabled = false;
				combineButtons[i].collider.enabled = false;
			}
			
			Debug.Log("Finish load SummonSetup ");
			
			if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			{
				ShrinkEnemySummonList();
			}
		}
		
		/// <summary>
		/// Works on a copy and advances i only when nothing was removed, so consecutive "Lock"
		/// entries are all dropped before the copy replaces the enemy's list.
		/// </summary>
		private void ShrinkEnemySummonList()
		{
			List<string> enemySummonList = new List<string>(Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy);
			
			int i = 0;
			while (i < enemySummonList.Count)
			{
				if (enemySummonList[i].Equals("Lock"))
				{
					enemySummonList.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
			
			Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy = enemySummonList;
		}
	}
}
