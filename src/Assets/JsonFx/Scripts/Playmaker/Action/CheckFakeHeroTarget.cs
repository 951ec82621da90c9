/*
 * Decides each fixed step what a character should do next, then raises one matching FSM event and
 * finishes the state. On entry it caches several things: the root's transform, the character's
 * melee and ranged attack components, the vision component and a shared environment manager. The
 * check goes backward when the root lies left of the background's right bound and either vision
 * sees a right-side target or melee has a target. Otherwise it sends melee, ranged, step-backward,
 * go-forward or cooldown, depending on which attack has a target and whether that attack can fire.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Check if a character can attack and send an event.")]
	public class CheckFakeHeroTarget : FsmStateAction
	{
		/// <summary>
		/// Root.
		/// </summary>
		[RequiredField()]
		[Tooltip("Root.")]
		public FsmOwnerDefault root;
		
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to check.")]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Vision.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Vision))]
		[Tooltip("Vision.")]
		public FsmOwnerDefault visionObject;

		/// <summary>
		/// Event to send when needs cooldown.
		/// </summary>
		[Tooltip("Event to send when needs cooldown.")]
		public FsmEvent cooldownEvent;

		/// <summary>
		/// Event to send when needs melee attack.
		/// </summary>
		[Tooltip("Event to send when needs melee attack.")]
		public FsmEvent meleeAttackEvent;
		
		/// <summary>
		/// Event to send when needs ranged attack.
		/// </summary>
		[Tooltip("Event to send when needs ranged attack.")]
		public FsmEvent rangedAttackEvent;

		/// <summary>
		/// Event to send when needs going forward.
		/// </summary>
		[Tooltip("Event to send when needs going forward.")]
		public FsmEvent goForwardEvent;

		/// <summary>
		/// Event to send when needs going backward.
		/// </summary>
		[Tooltip("Event to send when needs going backward.")]
		public FsmEvent goBackwardEvent;
		
		/// <summary>
		/// Event to send when needs stepping backward.
		/// </summary>
		[Tooltip("Event to send when needs stepping backward.")]
		public FsmEvent stepBackwardEvent;
		
		// Caching.
		private MeleeAttack meleeAttack;
		private RangedAttack rangedAttack;
		private Vision vision;
		private GamePlayMode gamePlayMode;
		/// <summary>
		/// Static, so it is shared by every instance of this action; the first OnEnter that finds
		/// it null fills it and later instances reuse it.
		/// </summary>
		private static EnvManager envManager;
		private Transform transform;
		
		public override void Reset()
		{
			root = null;
			gameObject = null;
			visionObject = null;
			cooldownEvent = null;
			meleeAttackEvent = null;
			rangedAttackEvent = null;
			goForwardEvent = null;
			goBackwardEvent = null;
			stepBackwardEvent = null;
		}

		public override void OnEnter()
		{
			// The position checks read this root transform, not the character object's transform.
			transform = Fsm.GetOwnerDefaultTarget(root).GetComponent<Transform>();
			
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			meleeAttack = go.GetComponent<MeleeAttack>();
			rangedAttack = go.GetComponent<RangedAttack>();

			GameObject visionObj = Fsm.GetOwnerDefaultTarget(visionObject);
			vision = visionObj.GetComponent<Vision>();
			if (envManager == null)
			{
				envManager = GameObject.Find("GameCore").GetComponent<EnvManager>();
			}

			if (Manager.UserProfileManager != null)
			{
				gamePlayMode = Manager.UserProfileManager.GetSelectedProfile().GameMode;
			}
		}
		
		/// <summary>
		/// Nothing is decided in OnEnter, so the first decision comes on the first fixed update
		/// after the state is entered.
		/// </summary>
		public override void OnFixedUpdate()
		{
			DoCheckTarget();
		}
		
		#region Private Functions
		
		private void DoCheckTarget()
		{
			// Stays true unless melee has a target it cannot attack yet; in that case the fallback
			// becomes the cooldown event instead of going forward.
			bool goForward = true;
			
			// A right-side vision target takes precedence over attacks. For example, root x = 8
			// with BgBound.xMax = 10 sends go-backward. With x >= xMax the code falls through to
			// the attack checks.
			if (vision != null && vision.HasRightTarget)
			{
				if (envManager != null)
				{
					if (transform.position.x < envManager.BgBound.xMax)
					{
						// If the event is unassigned, the method still returns without finishing,
						// so the same test repeats on the next fixed step.
						if (goBackwardEvent != null)
						{
							Fsm.Event(goBackwardEvent);
							Finish();
						}
						return;
					}
				}
			}

			// Check melee attack.
			if (meleeAttack != null && meleeAttack.HasTarget)
			{
				// Check backward.
				if (transform.position.x < envManager.BgBound.xMax)
				{
					// Tested before CanAttack, so a melee target while the root is left of the
					// bound always leads to go-backward rather than an attack.
					if (goBackwardEvent != null)
					{
						Fsm.Event(goBackwardEvent);
						Finish();
					}
					return;
				}
				// Check.
				if (meleeAttack.CanAttack)
				{
					if (meleeAttackEvent != null)
					{
						Fsm.Event(meleeAttackEvent);
						Finish();
					}
					return;
				}
				else
				{
					// A melee target that is still on cooldown yields the cooldown event rather
					// than moving forward.
					goForward = false;
				}
			}
			else if (rangedAttack != null && rangedAttack.HasTarget)
			{
				// Check.
				if (rangedAttack.CanAttack)
				{
					// Reached only when melee is missing or has no target. A ranged attack that
					// cannot fire sends step-backward, and returns even when that event is
					// unassigned.
					if (rangedAttackEvent != null)
					{
						Fsm.Event(rangedAttackEvent);
						Finish();
					}
					return;
				}
				else
				{
					if (stepBackwardEvent != null)
					{
						Fsm.Event(stepBackwardEvent);
						Finish();
					}
					return;
				}
			}

			// Reached with no target for either attack (go forward) or with a melee target waiting
			// on CanAttack (cooldown).
			if (goForward)
			{
				if (goForwardEvent != null)
				{
					Fsm.Event(goForwardEvent);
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
