/*
 * Drives summoning during a match for both the player and a simulated enemy. OnEnter loads the
 * summon cooldown setting, links every hero and army button back to this action, builds the
 * player's summon list with seven cooldown slots, and in FakePVP prepares per-unit enemy
 * cooldowns. A press goes through PressedSummonButton, which spawns locally or, in PVP, spawns on
 * the host and sends a response, or sends a request from the client. HandleResponseSummonUnit
 * finishes that exchange by calling SummonUnit. OnFixedUpdate ticks cooldowns and refreshes the
 * buttons, OnUpdate runs the simulated enemy, and OnExit unhooks the network handler and resets
 * the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Game Logic - Main Game")]
	[Tooltip("Summon Control")]
	public class SummonControl : FsmStateAction
	{
		/// <summary>
		/// Sentinel for the summonInterval FSM float: while it holds this value, presses are
		/// refused, cooldowns stop ticking and ready buttons are turned off.
		/// </summary>
		public const float SUMMON_LOCK = -10.0f;
		
		[RequiredField]
		[CheckForComponent(typeof(UnitManager))]
		[Tooltip("Find Unit Manager to summon unit")]
		public FsmOwnerDefault UnitManagerObject;
		
		/// <summary>
		/// OnEnter replaces this with the FSM's own "summonInterval" variable, so the lock checks
		/// elsewhere read the value shared with the state machine.
		/// </summary>
		public FsmFloat summonInterval = 0;
		
		private UnitManager unitManager;
		/// <summary>
		/// Remaining seconds per button position, indexed by coolDownTimerIndex. Hero positions
		/// never get a value here, so they stay at zero.
		/// </summary>
		private List<float> coolDownTimer;
		
		/* Enemy info */
		private float timeRemaining = UnityEngine.Random.Range(4f, 6f);
		/// <summary>
		/// Both lists run parallel to the enemy's summon list: the remaining seconds, and the full
		/// cooldown taken from each unit's coolDownTime. They exist only in FakePVP.
		/// </summary>
		private List<float> enemyCoolDownTimer;
		private List<float> enemyCoolDownTime;
		private UserProfileManager userProfileMgr;
		private UserProfile userProfile;
		
		private List<string> summonList;
		
		/// <summary>
		/// Used only by the debug GUI to give spawned units distinct names, formatted as two
		/// digits, so 7 becomes "07".
		/// </summary>
		private int spawnCount;
		
		private SummonButton[] summonButtons;
		private AutoHeroSummonButton[] heroSummonButtons;
		
		public bool tutorialMode;
		
		/* Fake PVP */
		private int strongestUnit;
		
		public override void OnEnter()
		{
			GameObject unitManagerObj = Fsm.GetOwnerDefaultTarget(UnitManagerObject);
			unitManager = unitManagerObj.GetComponent<UnitManager>();
			userProfileMgr = Manager.UserProfileManager;
			
			Definition gameConfig = Manager.GameConfig.GetDefinitionByInternalKey("game");
			summonInterval = Fsm.GetFsmFloat("summonInterval");
			// The invariant culture makes a value such as "1.5" parse the same way whatever the
			// device locale is.
			summonInterval.Value = float.Parse((string)gameConfig.AttributeMap["summonCoolDownTime"], System.Globalization.CultureInfo.InvariantCulture);
			
			heroSummonButtons = UnityEngine.GameObject.Find("AutoHeroControl").GetComponentsInChildren<AutoHeroSummonButton>();
			summonButtons = UnityEngine.GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>();
			
			// Hero buttons come first and army buttons after them, the same order SummonSetup uses
			// when it numbers the slots.
			List<SummonButton> combineButtons = new List<SummonButton>(heroSummonButtons);
			combineButtons.AddRange(summonButtons);
			
			for (int i = 0; i < combineButtons.Count; ++i)
			{
				// SummonSetup leaves the components and colliders switched off. Here they are
				// switched back on and linked to this action, while presses stay blocked.
				combineButtons[i].FilledButton.AllowPress = false;
				combineButtons[i].FilledButton.enabled = true;
				combineButtons[i].summonControl = this;
				combineButtons[i].enabled = true;
				combineButtons[i].collider.enabled = true;
			}
			
			userProfile = userProfileMgr.GetSelectedProfile();
			// The tutorial list also has seven entries, and only the third slot holds a unit, so
			// only that button can summon.
			if (!tutorialMode) 
			{
				summonList = userProfile.SelectedSummonArmy;
			}
			else 
			{
				/* Specific summon unit for tutorial */
				summonList = new List<string>();
				summonList.Add("Lock");
				summonList.Add("Lock");
				summonList.Add("G01");
				summonList.Add("Lock");
				summonList.Add("Lock");
				summonList.Add("Lock");
				summonList.Add("Lock");
			}
			
			// One slot for each of the seven button positions. A coolDownTimerIndex of seven or
			// more would fall outside the list.
			coolDownTimer = new List<float>();
			coolDownTimer.Add(0);
			coolDownTimer.Add(0);
			coolDownTimer.Add(0);
			coolDownTimer.Add(0);
			coolDownTimer.Add(0);
			coolDownTimer.Add(0);
			coolDownTimer.Add(0);
	
			// OnExit removes this same handler. Without that, a later state would still receive
			// summon events.
			Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseSummonUnit;
			
			if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			{
				enemyCoolDownTimer = new List<float>();
				enemyCoolDownTime = new List<float>();
				
				List<string> enemySummonList = Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy;
				// The loop keeps the index of the unit with the highest requireMP as
				// strongestUnit. Because the comparison is a strict >, ties keep the earliest
				// unit: costs 10, 30, 30 give index 1.
				float maxSpendPointRequire = 0;
				for (int i = 0; i < enemySummonList.Count; ++i)
				{
					string unitKey = enemySummonList[i];
					Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey);
					
					float requireMP = float.Parse((string)unitDef.AttributeMap["requireMP"]);
					
					enemyCoolDownTimer.Add(0);
					enemyCoolDownTime.Add(float.Parse(unitDef.GetAttributeValue("coolDownTime")));
					
					if (requireMP > maxSpendPointRequire)
					{
						maxSpendPointRequire = requireMP;
						strongestUnit = i;
					}
				}
			}
		}
		
		/// <summary>
		/// FakePVP only. Every 4 to 6 seconds one random summon is attempted. On every other frame
		/// the strongest unit is spawned as soon as its cooldown is finished and AbleSummonUnit
		/// allows it.
		/// </summary>
		public override void OnUpdate()
		{
			if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			{
				timeRemaining -= Time.deltaTime;
				
				if (timeRemaining < 0)
				{
					timeRemaining = UnityEngine.Random.Range(4f, 6f);
					EnemyRandomSummon();	
				}
				else
				{
					string unitKey = Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy[strongestUnit];
					if (enemyCoolDownTimer[strongestUnit] <= 0 && 
						unitManager.AbleSummonUnit(UnitOwner.Enemy, unitKey))
					{
						enemyCoolDownTimer[strongestUnit] = enemyCoolDownTime[strongestUnit];
					
						Definition unitDefienition = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey);
						
						string newName = unitManager.GetNextSummonUnitName(UnitOwner.Enemy, unitKey);
					
						unitManager.UnitSpawn(newName, unitDefienition, unitManager.GetNextSpawnPosition(unitDefienition, UnitOwner.Enemy), UnitOwner.Enemy, true);	
					}
				}
			}
		}
		
		/// <summary>
		/// Unhooks the network handler, then detaches every button from this action, stops its
		/// fill, clears its label and zeroes the player cooldowns.
		/// </summary>
		public override void OnExit()
		{
			Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseSummonUnit;
			
			if (heroSummonButtons != null &&
				summonButtons != null)
			{
				List<SummonButton> combineButtons = new List<SummonButton>(heroSummonButtons);
				combineButtons.AddRange(summonButtons);
				for (int i = 0; i < combineButtons.Count; ++i)
				{
					combineButtons[i].summonControl = null;
					combineButtons[i].FilledButton.allowPress = false;
					combineButtons[i].FilledButton.TriggerButton(false);
					combineButtons[i].FilledButton.Label.text = string.Empty;
				}
				
				for (int i = 0; i < coolDownTimer.Count; ++i)
				{
					coolDownTimer[i] = 0;
				}
			}
		}
		
		/// <summary>
		/// A press goes ahead only when the unit is affordable, its slot's cooldown has finished
		/// and summoning is not locked. In PVP both the host and the client return null. The host
		/// spawns its own unit as Player and sends it to the other side tagged Enemy, with the
		/// spawn position. The client only sends a request tagged Player with a zero position, and
		/// the unit appears when the reply reaches HandleResponseSummonUnit.
		/// </summary>
		public GameObject PressedSummonButton(int summonIndex, int coolDownTimerIndex)
		{
			
			if (unitManager.AbleSummonUnit(summonList[summonIndex])
				&& coolDownTimer[coolDownTimerIndex] <= 0
				&& summonInterval.Value != SUMMON_LOCK)
			{
				if (userProfile.GameMode == GamePlayMode.PVP)
				{
					Hashtable hashTable = new Hashtable();
					hashTable.Add(ParamKeySummonEvent.AllowSummon, true);
					hashTable.Add(ParamKeySummonEvent.SummonIndex, summonIndex);
					hashTable.Add(ParamKeySummonEvent.CoolDownTimerIndex, coolDownTimerIndex);
					
					if (Manager.PhotonNetworkManager.IsHost())					
					{
						GameObject summonUnitObj = SummonUnit(summonIndex, coolDownTimerIndex, UnitOwner.Player);
						hashTable.Add(ParamKeySummonEvent.UnitOwner, UnitOwner.Enemy);
						hashTable.Add(ParamKeySummonEvent.SummonPosition, summonUnitObj.transform.position);
						Manager.ResponseManager.SendResponseSummon(hashTable);
					}
					else
					{
						hashTable.Add(ParamKeySummonEvent.UnitOwner, UnitOwner.Player);
						hashTable.Add(ParamKeySummonEvent.SummonPosition, Vector3.zero);
						Manager.RequestManager.SendRequestSummon(hashTable);
					}	
				}
				else
				{
					return SummonUnit(summonIndex, coolDownTimerIndex, UnitOwner.Player);
				}
			}
		
			return null;
		}
		
		/// <summary>
		/// Spawns a unit and starts the cooldown of each button with a matching SummonIndex. The
		/// owner decides whose army list summonIndex points into.
		/// </summary>
		public GameObject SummonUnit(int summonIndex, int coolDownTimerIndex, UnitOwner unitOwner)
		{
			GameObject gameObj = null;
			
			if (unitOwner == UnitOwner.Player)
			{
				gameObj = unitManager.UnitSpawn(summonList[summonIndex]);
	
				List<SummonButton> combineButtons = new List<SummonButton>(heroSummonButtons);
				combineButtons.AddRange(summonButtons);
				foreach (SummonButton button in combineButtons)
				{
					if (button.SummonIndex == summonIndex)
					{
						// Positions below the hero button count are hero slots. With two hero
						// buttons, index 1 is a hero and index 3 is an army unit. A hero slot has
						// no timed cooldown: its button cools down when the spawned unit dies, and
						// the unit's life regeneration is set to zero.
						if (coolDownTimerIndex < heroSummonButtons.Length)
						{
							Character unit = gameObj.GetComponentInChildren<Character>();
							unit.unitDeadEvent += ((AutoHeroSummonButton)button).CoolDownButton;
							((Hero)unit).LifeRegenRate = 0;
						}
						else
						{
							button.FilledButton.TriggerButton(true);
							button.FilledButton.FillDuration = button.coolDownTime;
							coolDownTimer[coolDownTimerIndex] = button.coolDownTime;
						}
					}
				}	
				
				// In FakePVP each player summon also triggers one random enemy summon attempt.
				if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
				{
					EnemyRandomSummon();
				}
			}
			else
			{
				// Enemy summons index the enemy profile's list, which SummonSetup has stripped of
				// "Lock" entries.
				string unitKey = Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy[summonIndex];
				Definition unitDefienition = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey);
				gameObj = unitManager.UnitSpawn(unitDefienition, unitManager.GetNextSpawnPosition(unitDefienition, unitOwner), unitOwner, true);
			}
			
			// The summon sound plays only when a unit was actually spawned.
			if (gameObj != null)
			{
				Manager.Audio.SoundControl.PlaySFX(2, false);
			}
			
			return gameObj;
		}
		
		/// <summary>
		/// Picks an index uniformly from 0 to Count-1, because the integer Random.Range excludes
		/// its maximum. If that unit is still cooling down or can't be afforded, nothing is spawned
		/// and there is no retry until the next attempt.
		/// </summary>
		private void EnemyRandomSummon()
		{
			List<string> enemySummonList = Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy;
			
			int index = UnityEngine.Random.Range(0, enemySummonList.Count);
			string unitKey = enemySummonList[index];
			if (enemyCoolDownTimer[index] <= 0 && 
				unitManager.AbleSummonUnit(UnitOwner.Enemy, unitKey))
			{
				/* is enough spend point & not in cooldown */
				enemyCoolDownTimer[index] = enemyCoolDownTime[index];
			
				Definition unitDefienition = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey);
				
				string newName = unitManager.GetNextSummonUnitName(UnitOwner.Enemy, unitKey);
			
				unitManager.UnitSpawn(newName, unitDefienition, unitManager.GetNextSpawnPosition(unitDefienition, UnitOwner.Enemy), UnitOwner.Enemy, true);	
			}
		}
		
		/// <summary>
		/// A timer is decremented only while it is positive, so it can end slightly below zero, for
		/// example 0.01 minus 0.02 gives -0.01. That still counts as ready, because every check
		/// uses &lt;= 0. While summonInterval holds SUMMON_LOCK, all timers freeze.
		/// </summary>
		public override void OnFixedUpdate ()
		{
			if (coolDownTimer != null)
			{
				for (int i = 0; i < coolDownTimer.Count; ++i)
				{
					if (coolDownTimer[i] > 0 && 
						Fsm.GetFsmFloat("summonInterval").Value != SUMMON_LOCK)
					{
						coolDownTimer[i] -= Time.deltaTime;
					}
				}
			}
			
			UpdateSummonButton();
			
			// The enemy timer lists exist only in FakePVP, hence this guard.
			if (userProfile.GameMode == GamePlayMode.FakePVP)
			{
				for (int i = 0; i < enemyCoolDownTimer.Count; ++i)
				{
					if (enemyCoolDownTimer[i] > 0 &&
						Fsm.GetFsmFloat("summonInterval").Value != SUMMON_LOCK)
					{
						enemyCoolDownTimer[i] -= Time.deltaTime;
					}
				}
			}
		}
		
		/// <summary>
		/// Slots with summonIndex -1 (empty or locked) are skipped. Effects play only when a button
		/// changes state, so a button is not re-enabled or re-disabled every tick.
		/// </summary>
		private void UpdateSummonButton()
		{
			List<SummonButton> summonButtons = new List<SummonButton>(this.summonButtons);
			summonButtons.AddRange(heroSummonButtons);

			for (int i = 0; i < summonButtons.Count; ++i)
			{
				if (summonButtons[i].summonIndex == -1)
					continue;
				
				bool enoughMoney = unitManager.AbleSummonUnit(summonList[summonButtons[i].summonIndex]);
				if (enoughMoney && 
					!summonButtons[i].FilledButton.filling &&
					Fsm.GetFsmFloat("summonInterval").Value != SUMMON_LOCK)
				{
					if (summonButtons[i].Disabled)
					{
						summonButtons[i].DisableButton(false);
						summonButtons[i].PlayReadyEffect(true);	
					}
				}
				else
				{
					summonButtons[i].FilledButton.allowPress = false;
					// This branch is reached when the unit is unaffordable, the button is filling,
					// or summoning is locked. An affordable button that is still filling keeps its
					// look and only loses press permission. An unaffordable one, or a non-filling
					// one under the lock, is disabled.
					if (!enoughMoney || !summonButtons[i].FilledButton.filling)
					{
						if (!summonButtons[i].Disabled)
						{
							summonButtons[i].DisableButton(true);
							summonButtons[i].PlayReadyEffect(false);
						}	
					}
				}
			}
		}
		
		/// <summary>
		/// Runs only for summon-unit responses. It first requires all five keys, then the expected
		/// types (the position is not type-checked), then indices within the summon list and the
		/// cooldown list. Enemy-owned requests also need an index inside the enemy's list. Lookups
		/// use the int value of each key, and the owner arrives as an int that is cast back to
		/// UnitOwner.
		/// </summary>
		public void HandleResponseSummonUnit(byte eventCode, Hashtable evData) 
		{
			if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.SummonUnit, evData))
			{
				return;
			}
			
			if (!evData.Contains((int)ParamKeySummonEvent.AllowSummon) ||
				!evData.Contains((int)ParamKeySummonEvent.SummonPosition) ||
				!evData.Contains((int)ParamKeySummonEvent.SummonIndex) ||
				!evData.Contains((int)ParamKeySummonEvent.CoolDownTimerIndex) ||
				!evData.Contains((int)ParamKeySummonEvent.UnitOwner))
			{
				Debug.Log("request missing parameter");
				Debug.Log(!evData.Contains((int)ParamKeySummonEvent.AllowSummon));
				Debug.Log(!evData.Contains((int)ParamKeySummonEvent.SummonPosition));
				Debug.Log(!evData.Contains((int)ParamKeySummonEvent.SummonIndex));
				Debug.Log(!evData.Contains((int)ParamKeySummonEvent.CoolDownTimerIndex));
				return;
			}
			
			if (!(evData[(int)ParamKeySummonEvent.AllowSummon] is bool) ||
				!(evData[(int)ParamKeySummonEvent.SummonIndex] is int) ||
				!(evData[(int)ParamKeySummonEvent.CoolDownTimerIndex] is int) ||
				!(evData[(int)ParamKeySummonEvent.UnitOwner] is int))
			{
				Debug.Log("request invalid parameter");
				return;
			}
			
			bool allowSummon = (bool)evData[(int)ParamKeySummonEvent.AllowSummon];
			if (allowSummon)
			{
				int summonIndex = (int)evData[(int)ParamKeySummonEvent.SummonIndex];
				int coolDownTimerIndex = (int)evData[(int)ParamKeySummonEvent.CoolDownTimerIndex];
				
				UnitOwner unitOwner = (UnitOwner)(int)evData[(int)ParamKeySummonEvent.UnitOwner];
				
				if (summonList == null || coolDownTimer == null ||
					summonIndex < 0 || summonIndex >= summonList.Count ||
					coolDownTimerIndex < 0 || coolDownTimerIndex >= coolDownTimer.Count)
				{
					Debug.Log("request invalid parameter");
					return;
				}
				
				if (unitOwner != UnitOwner.Player &&
					summonIndex >= Manager.UserProfileManager.EnemyProfile.SelectedSummonArmy.Count)
				{
					Debug.Log("request invalid parameter");
					return;
				}
				
				Debug.Log("Client summon " + summonList[summonIndex] + " " + unitOwner);
				SummonUnit(summonIndex, coolDownTimerIndex, unitOwner);
			}
		}
		
		#region debug tools
		private Vector2 scrollViewVector = Vector2.zero;
		private Vector2 scrollViewVector2 = Vector2.zero;
		private bool trigger = false;
		
		/// <summary>
		/// Debug spawner. Both toggle buttons flip the same flag, and the GUI colour's alpha hides
		/// or shows the controls. The left scroll view lists summon units and the right one enemy
		/// units, with a content height of (count + 1) × 50 so the extra "All" button fits. Each
		/// button spawns one unit, and "All" spawns every listed unit, named by key plus the
		/// two-digit counter.
		/// </summary>
		public void OnGUI2()
		{
			if (trigger)
				GUI.color = new Color(0,0,0,1);
			else
				GUI.color = new Color(0,0,0,0);
			
			if( GUI.Button(new Rect(0, 250, 80, 40), "Army"))
			{
			  trigger = !trigger;
			}
			if( GUI.Button(new Rect(Screen.width - 80, 250, 80, 40), "Enemy"))
			{
			  trigger = !trigger;
			}
			if (trigger)
			{
				scrollViewVector = GUI.BeginScrollView(new Rect(0, 300, 100, 200), scrollViewVector, 
					new Rect(0, 0, 100, (Manager.ArmyUnitConfig.GetArmuUnitList().Count + 1) * 50));
				int i = 0;
				foreach (Definition summonUnitDef in Manager.ArmyUnitConfig.GetArmuUnitList())
				{
					if ((string)summonUnitDef.AttributeMap["unitType"] == "SummonUnit")
					{
						if (GUI.Button(new Rect(0, 50 * i, 80, 40), summonUnitDef.Key))
						{
							++spawnCount;
							unitManager.UnitSpawn(summonUnitDef.Key + "" + spawnCount.ToString("00"), summonUnitDef, unitManager.GetNextSpawnPosition(summonUnitDef, UnitOwner.Player), UnitOwner.Player, true);
						}
						++i;
					}
				}	
				
				if (GUI.Button(new Rect(0, 50 * i + 1, 80, 40), "All"))
				{
					foreach (Definition summonUnitDef in Manager.ArmyUnitConfig.GetArmuUnitList())
					{
						if ((string)summonUnitDef.AttributeMap["unitType"] == "SummonUnit")
						{
							++spawnCount;
							unitManager.UnitSpawn(summonUnitDef.Key + "" + spawnCount.ToString("00"), summonUnitDef, unitManager.GetNextSpawnPosition(summonUnitDef, UnitOwner.Player), UnitOwner.Player, true);
						}
					}
				}
				
				GUI.EndScrollView();
				
				scrollViewVector2 = GUI.BeginScrollView(new Rect(Screen.width - 100, 300, 100, 200), scrollViewVector2, 
					new Rect(0, 0, 100, (Manager.ArmyUnitConfig.GetEnemyUnitList().Count + 1) * 50));
				i = 0;
				foreach (Definition EnemyUnitDef in Manager.ArmyUnitConfig.GetEnemyUnitList())
				{
					if (GUI.Button(new Rect(0, 50 * i, 80, 40), EnemyUnitDef.Key))
					{
						++spawnCount;
						unitManager.UnitSpawn(EnemyUnitDef.Key + "_" + spawnCount.ToString("00"), EnemyUnitDef, unitManager.GetNextSpawnPosition(EnemyUnitDef, UnitOwner.Enemy), UnitOwner.Enemy, true);
					}
					++i;
				}
				
				if (GUI.Button(new Rect(0, 50 * i + 1, 80, 40), "All"))
				{
					foreach (Definition EnemyUnitDef in Manager.ArmyUnitConfig.GetEnemyUnitList())
					{
						++spawnCount;
						unitManager.UnitSpawn(EnemyUnitDef.Key + "" + spawnCount.ToString("00"), EnemyUnitDef, unitManager.GetNextSpawnPosition(EnemyUnitDef, UnitOwner.Enemy), UnitOwner.Enemy, true);
					}
				}
				
				GUI.EndScrollView();
			}
		}
		#endregion
	}
}
