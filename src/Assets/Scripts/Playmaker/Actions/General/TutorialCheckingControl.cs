/*
 * Playmaker action that drives the tutorial one step at a time. On entry it copies the current
 * step from the TutorialManager, and SetupChecking prepares the scene for that step by spawning
 * enemies, setting defenses, enabling buttons and hooking handlers. Each step then ends either
 * through polling in OnFixedUpdate or through an event handler. That path sends showDialogEvent,
 * or writes the next step into the TutorialManager and then sends checkingEvent. The copied step
 * changes only when OnEnter runs again, so writing the manager's step does not change what this
 * instance checks.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute("Game Logic - Tutorial")]
	public class TutorialCheckingControl : FsmStateAction
	{
		public FsmOwnerDefault ownerDefault;
		
		[Tooltip("Event to send.")]
		public FsmEvent showDialogEvent;

		public FsmEvent checkingEvent;


		TutorialObjectCollector collector;
		/// <summary>
		/// Copy of the manager's step taken in OnEnter. The checks and the handlers switch on this
		/// copy.
		/// </summary>
		public TutorialManager.TutorialChecking tutorialChecking;


		public Transform heroTransform;
		public Transform enemyTransform;
		public float heroHP;
		public float enemyPosX;


		/// <summary>
		/// Set only by its initializer, so the 0.5 s countdown does not restart when the state is
		/// entered again.
		/// </summary>
		public float waitTime = 0.5f;


		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			collector = go.GetComponent<TutorialObjectCollector>();
			tutorialChecking = collector.tutorialManager.tutorialChecking;
			Debug.Log("TutorialCheckingControl - "+System.Enum.GetName(typeof(TutorialManager.TutorialChecking),tutorialChecking));
			SetupChecking();

		}

		public override void OnFixedUpdate()
		{
			switch (tutorialChecking) 
			{
				case TutorialManager.TutorialChecking.NONE:
				break;

				case TutorialManager.TutorialChecking.HERO_MOVE:
					// The step completes once the hero's parent passes x 6. The step is advanced
					// before checkingEvent so that the next entry sets up ENEMY_COMING.
					if(heroTransform.localPosition.x > 6f)
					{
						collector.tutorialManager.tutorialChecking = TutorialManager.TutorialChecking.ENEMY_COMING;
						Fsm.Event(checkingEvent);
					}
				break;

				case TutorialManager.TutorialChecking.ENEMY_COMING:
					// Fires while the enemy stands more than 1 unit to the hero's right, measured
					// on the parents' local x.
					if((enemyTransform.localPosition.x - heroTransform.localPosition.x) > 1.0f)
					{
						Fsm.Event(showDialogEvent);
					}
				break;
				
			case TutorialManager.TutorialChecking.ENEMY_ATTACK:
				// heroHP was recorded in SetupChecking, so any HP loss means the enemy has hit.
				// The enemy's speed then drops from 20 to 1 and the hero's defense goes back to
				// 1000.
				if(heroHP > collector.unitManager.SummonedHero.Hp)
				{
					if(collector.tutorialManager.enemy != null)
					{
						collector.tutorialManager.enemy.MoveSpeed = 1.0f;
					}
					collector.unitManager.SummonedHero.Defense = 1000;
					
					Fsm.Event(showDialogEvent);
				}
				break;

			case TutorialManager.TutorialChecking.SUMMON_ALLY:
				break;

			case TutorialManager.TutorialChecking.PICK_ITEM:
				// When no drop item exists, the pick is simulated once waitTime, counted down by
				// the fixed step, falls below zero.
				if(collector.tutorialManager.dropItem == null)
				{
					waitTime -= Time.fixedDeltaTime;
					if(waitTime < 0)
					{
						ItemPicked(null);
					}
				}
				break;
			}
		}
		
		void SetupChecking()
		{
			switch (tutorialChecking) 
			{
				case TutorialManager.TutorialChecking.NONE:
			
				break;
			
				case TutorialManager.TutorialChecking.HERO_MOVE:

				// Left movement is off and right movement on, so the hero can only walk toward the
				// x 6 goal. The hero and both portals get defense 1000.
				heroTransform = collector.unitManager.SummonedHero.transform.parent;
				
				collector.unitManager.HomePortal.Defense = 1000;
				collector.unitManager.EnemyPortal.Defense = 1000;
				collector.unitManager.SummonedHero.Defense = 1000;

				collector.moveLeft.collider.enabled = false;
				collector.moveRight.collider.enabled = true;

				collector.mpButton.AllowPass = false;
				break;

				case TutorialManager.TutorialChecking.ENEMY_COMING:

				collector.tutorialManager.AddEnemy("T01", new Vector3(15, .3f, 25));
				collector.tutorialManager.enemy.Defense = 1000;

				heroTransform = collector.unitManager.SummonedHero.transform.parent;
				enemyTransform = collector.tutorialManager.enemy.transform.parent;

				collector.moveLeft.collider.enabled = true;
				collector.moveRight.collider.enabled = true;
				
				break;
			
			case TutorialManager.TutorialChecking.KILL_ENEMY:
				collector.tutorialManager.ChangeCameraTarget(TutorialManager.CameraTarget.HERO);
				collector.tutorialManager.enemy.beforeDeadEvent += EnemyDeadHandler;
				collector.tutorialManager.enemy.Defense = 0;
				collector.moveLeft.collider.enabled = true;
				collector.moveRight.collider.enabled = true;
				break;
			
			case TutorialManager.TutorialChecking.ENEMY_ATTACK:
				collector.unitManager.SummonedHero.Defense = 0;
				
				heroTransform = collector.unitManager.SummonedHero.transform.parent;

				heroHP = collector.unitManager.SummonedHero.Hp;
				// The second enemy spawns 5 units right of the hero, so a hero at x 8 puts it at
				// 13. It starts with speed 20.
				collector.tutorialManager.AddEnemy("T10", new Vector3(heroTransform.localPosition.x +5, .3f, 30));
				
				collector.tutorialManager.enemy.MoveSpeed = 20;
				collector.tutorialManager.enemy.Defense = 1000;

				break;
			
			case TutorialManager.TutorialChecking.SKILL_ATTACK:

				collector.skillButton.skillActivedHandler = StartSkill;
				
				collector.tutorialManager.enemy.TriggerFreezeUnit(false);
				collector.tutorialManager.enemy.Defense = 1000;
				break;
			
			case TutorialManager.TutorialChecking.DROP_COINS:

				collector.skillButton.DisableButton(true);

				collector.tutorialManager.enemy.Defense = 0;
				collector.tutorialManager.enemy.beforeDeadEvent += EnemyDeadHandler;
				heroTransform = collector.unitManager.SummonedHero.transform.parent;
				enemyTransform = collector.tutorialManager.enemy.transform.parent;
				break;
				
			case TutorialManager.TutorialChecking.SUMMON_ALLY:
				collector.summonButton.summonHandler = StartSummon;
				break;
			
			case TutorialManager.TutorialChecking.DROP_MP:
				collector.tutorialManager.enemy.beforeDeadEvent += EnemyDeadHandler;
				collector.tutorialManager.enemy.Defense = 0;
				
				break;
			
			case TutorialManager.TutorialChecking.PICK_ITEM:
				Debug.Log ("SetupChecking - TutorialChecking.PICK_ITEM");
				if(collector.tutorialManager.dropItem != null )
				{
					collector.tutorialManager.dropItem.itemPickEvent += ItemPicked;	
				}
				break;
			
			case TutorialManager.TutorialChecking.USE_ITEM:
				collector.slotItemButton.slotItemHandler = SlotItemHandler;
				break;
				
			case TutorialManager.TutorialChecking.MP_LEVEL_UP:
				collector.summonButton.LockButton();

				// The MP level-up cost is set to 30 here, the same amount SlotItemHandler adds in
				// the USE_ITEM step.
				collector.mpGenerator.RequireMP = 30;
				collector.mpButton.mpLevelUpHandler = MpLevelUp;
				collector.mpButton.AllowPass = true;
				break;
			case TutorialManager.TutorialChecking.DESTROY_PORTA:

				collector.tutorialManager.setupSkill(10);
				collector.tutorialManager.setupSummon();
				
				collector.unitManager.EnemyPortal.Defense = 0;

				// MaxHp and Hp are both set to 100, so the portal starts full at the new total.
				collector.unitManager.EnemyPortal.MaxHp = 100;
				collector.unitManager.EnemyPortal.Hp = 100;
				collector.unitManager.EnemyPortal.unitDeadEvent += PortaDestroyHandler;
				break;
			}
		}
		
		void EnemyDeadHandler(object sender)
		{
			// The handler unsubscribes first, so each enemy triggers it at most once. The death x
			// is kept for placing drops.
			Character enemy = (Character)sender;
			enemyPosX = enemy.transform.parent.localPosition.x;
			enemy.beforeDeadEvent -= EnemyDeadHandler;
			switch (tutorialChecking) 
			{

			case TutorialManager.TutorialChecking.KILL_ENEMY:
				collector.tutorialManager.tutorialChecking = TutorialManager.TutorialChecking.ENEMY_ATTACK;

				Fsm.Event(checkingEvent);
				break;

			case TutorialManager.TutorialChecking.DROP_COINS:
				collector.skillButton.DisableButton(true);
				// Coins drop where the enemy died, and enemy T02 spawns 5 units further right: a
				// death at x 12 gives coins at 12 and T02 at 17.
				collector.tutorialManager.AddItem("Coins", new Vector3(enemyPosX, 0.08f, -2));
				collector.tutorialManager.AddEnemy("T02", new Vector3(enemyPosX + 5, 0.3f, 35));
				
				collector.tutorialManager.enemy.Defense = 1000;
				
				Fsm.Event(showDialogEvent);

				break;

			case TutorialManager.TutorialChecking.DROP_MP:
				collector.tutorialManager.AddItem("CI04", new Vector3(enemyPosX, 0.08f, -2));
				Fsm.Event(showDialogEvent);
				break;
				
			}
		}

		void PortaDestroyHandler(object sender)
		{
			Character enemy = (Character)sender;
			enemyPosX = enemy.transform.parent.localPosition.x;
			enemy.unitDeadEvent -= PortaDestroyHandler;

			Fsm.Event(showDialogEvent);
		}

		/// <summary>
		/// Called by the drop item's pick event, or with null by the PICK_ITEM timeout. Either way
		/// it shows the slot button with item CI04 in demo mode; CI04 is the same key dropped in
		/// DROP_MP.
		/// </summary>
		void ItemPicked(Item sender)
		{
			Debug.Log ("TutorialCheckingControl - ItemPicked");

			Definition item = Manager.ItemConfig.GetDefinitionByInternalKey("CI04");
			
			collector.slotItemButton.gameObject.active = true;

			collector.slotItemButton.demoItem = true;
			collector.slotItemButton.SetupButton(item);
			
			collector.slotItemButton.DisableButton(false);

			Fsm.Event(showDialogEvent);
		}

		void SlotItemHandler(string key)
		{
			// Clearing the handler and locking the button make the use count only once. The 30 MP
			// goes to the static PlayerMP.
			collector.slotItemButton.slotItemHandler = null;
			collector.slotItemButton.LockButton();
			collector.itemPanel.OnReleaseItemButton();
			MPGenerator.PlayerMP +=30;
			Fsm.Event(showDialogEvent);
		}

		void MpLevelUp()
		{
			if(collector.mpGenerator != null)
			{
				collector.mpGenerator.TriggerTimer = true;
			}
			collector.mpButton.mpLevelUpHandler = null;
			Fsm.Event(showDialogEvent);
		}

		/// <summary>
		/// Turns off the skill button and the pointer, then sets the step to DROP_COINS before
		/// checkingEvent, as the HERO_MOVE check does.
		/// </summary>
		void StartSkill(int spIdx)
		{
			collector.skillButton.DisableButton(true);
			collector.skillButton.skillActivedHandler = null;
			collector.tutorialManager.showPointer(false);
			collector.tutorialManager.setupSkill(1000);
			collector.tutorialManager.tutorialChecking = TutorialManager.TutorialChecking.DROP_COINS;
			Fsm.Event(checkingEvent);
		}

		/// <summary>
		/// The summoned ally is handed to the TutorialManager and given defense 1000. Clearing
		/// summonHandler keeps later summons from running this again.
		/// </summary>
		void StartSummon(GameObject ally)
		{
			collector.summonButton.DisableButton(true);
			collector.tutorialManager.SetAlly(ally);
			collector.tutorialManager.ally.Defense = 1000;
			collector.summonButton.summonHandler = null;
			Fsm.Event(showDialogEvent);
		}
	}
}
