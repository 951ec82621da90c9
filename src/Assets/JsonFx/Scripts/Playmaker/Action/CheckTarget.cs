/*
 * Picks a character's next attack and sends its event, in priority order: healing, mighty, power,
 * then melee or ranged. If nothing fires, it sends cooldown when any component still reports a
 * pending target or a watched healing spell, and no-targets otherwise. Entry caches the
 * components, including an idle action that only affects that fallback. An immediate check runs on
 * entry only when no profile manager exists or the mode is PVE or FakePVP. In other modes a
 * non-host finishes at once, while the host waits for the first fixed update.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Check if a character can attack and send an event.")]
	public class CheckTarget : FsmStateAction
	{
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to check.")]
		public FsmOwnerDefault gameObject;

		/// <summary>
		/// Event to send when no targets.
		/// </summary>
		[Tooltip("Event to send when no targets.")]
		public FsmEvent noTargetsEvent;

		/// <summary>
		/// Event to send when needs cooldown.
		/// </summary>
		[Tooltip("Event to send when needs cooldown.")]
		public FsmEvent cooldownEvent;

		/// <summary>
		/// Event to send when needs healing.
		/// </summary>
		[Tooltip("Event to send when needs healing.")]
		public FsmEvent healingEvent;
		
		/// <summary>
		/// Event to send when needs melee attack.
		/// </summary>
		[Tooltip("Event to send when needs melee attack.")]
		public FsmEvent meleeAttackEvent;

		/// <summary>
		/// Event to send when needs mighty attack.
		/// </summary>
		[Tooltip("Event to send when needs mighty attack.")]
		public FsmEvent mightyAttackEvent;
		
		/// <summary>
		/// Event to send when needs power attack.
		/// </summary>
		[Tooltip("Event to send when needs power attack.")]
		public FsmEvent powerAttackEvent;

		/// <summary>
		/// Event to send when needs ranged attack.
		/// </summary>
		[Tooltip("Event to send when needs ranged attack.")]
		public FsmEvent rangedAttackEvent;
		
		// Caching.
		private HealingSpell healingSpell;
		private MeleeAttack meleeAttack;
		private MightyAttack mightyAttack;
		private PowerAttack powerAttack;
		private RangedAttack rangedAttack;
		/// <summary>
		/// Contributes only its HasTarget to the cooldown versus no-targets choice; it never sends
		/// an event itself.
		/// </summary>
		private IdleAction idleAction;

		public override void Reset()
		{
			gameObject = null;
			noTargetsEvent = null;
			cooldownEvent = null;
			healingEvent = null;
			meleeAttackEvent = null;
			mightyAttackEvent = null;
			powerAttackEvent = null;
			rangedAttackEvent = null;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			healingSpell = go.GetComponent<HealingSpell>();
			meleeAttack = go.GetComponent<MeleeAttack>();
			mightyAttack = go.GetComponent<MightyAttack>();
			powerAttack = go.GetComponent<PowerAttack>();
			rangedAttack = go.GetComponent<RangedAttack>();

			idleAction = go.GetComponent<IdleAction>();

			// Short-circuiting means GetSelectedProfile is called only when a profile manager
			// exists.
			if (Manager.UserProfileManager == null ||  Manager.UserProfileManager.GetSelectedProfile().GameMode ==  GamePlayMode.PVE || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP) // for fake pvp
			{
				DoCheckTarget();
			}
			else if (!Manager.PhotonNetworkManager.IsHost()) // for host only
			{
				// A non-host leaves the state without deciding any attack; the host falls through
				// and decides on fixed updates.
				Finish();
			}
		}
		
		public override void OnFixedUpdate()
		{
			DoCheckTarget();
		}
		
		#region Private Functions
		
		private void DoCheckTarget()
		{
			// Set to false whenever some component has something it cannot act on yet, which turns
			// the final fallback into cooldown.
			bool noTargets = true;
			
            if (healingSpell != null)
            {
                if (healingSpell.HasTarget)
                {
                    // Check healing.
                    if (healingSpell.NeedToUse)
                    {
                        // Check.
                        if (healingSpell.CanAttack)
                        {
                            // Healing fires only with a target that needs healing and a spell that
                            // can attack; this event is sent without a null check.
                            Fsm.Event(healingEvent);
                            Finish();
                            return;
                        }
                        else
                        {
                            // Healing is needed but not ready, which counts as a pending target.
                            noTargets = false;
                        }
                    }
                    else if (healingSpell.IsBeingWatched)
                    {
                        // A watched spell keeps the character waiting in cooldown even when no
                        // healing is needed.
                        noTargets = false;
                    }
                }
                else if ( healingSpell.IsBeingWatched )
                {
                    // Same rule with no healing target at all.
                    noTargets = false;
                }
            }
            
			if (mightyAttack != null && mightyAttack.HasTarget)
			{
			    // If CheckAirUnit is set, or the attack is not needed, the mighty target still
			    // counts as pending, giving cooldown.
			    if (!mightyAttack.CheckAirUnit && mightyAttack.NeedToUse)
			    {
			        Fsm.Event(mightyAttackEvent);
			        Finish();
			        return;
			    }
			    else
			    {
			        noTargets = false;	
			    }
			}
			
			if (powerAttack != null && powerAttack.HasTarget)
			{
			    // A power target that is not needed leaves noTargets unchanged, so on its own it
			    // can still lead to the no-targets event.
			    if (powerAttack.NeedToUse)
			    {
				    Fsm.Event(powerAttackEvent);
				    Finish();
				    return;
				}
			}
			
			if (meleeAttack != null && meleeAttack.HasTarget)
			{
				// Check.
				if (meleeAttack.CanAttack)
				{
					// With an unassigned melee event the method returns without finishing and
					// repeats on the next fixed step.
					if (meleeAttackEvent != null)
					{
						Fsm.Event(meleeAttackEvent);
						Finish();
					}
					return;
				}
				else
				{
					noTargets = false;
				}
			}
			else if (rangedAttack != null && rangedAttack.HasTarget)
			{
				// Check.
				if (rangedAttack.CanAttack)
				{
					if (rangedAttackEvent != null)
					{
						Fsm.Event(rangedAttackEvent);
						Finish();
					}
					return;
				}
				else
				{
					noTargets = false;
				}
			}

			// Applies even when no attack found anything, so an idle target alone yields cooldown.
			if ( idleAction != null )
			{
				if ( idleAction.HasTarget )
				{
					noTargets = false;
				}
			}

			// Example: melee has a target but CanAttack is false, so noTargets is false and the
			// cooldown event is sent.
			if (noTargets)
			{
				if (noTargetsEvent != null)
				{
					Fsm.Event(noTargetsEvent);
					Finish();
				}
			}
			else
			{
				if (cooldownEvent != null)
				{
					Fsm.Event(cooldownEvent);
					Finish();
				}
			}
		}
		
		#endregion
	}
}
