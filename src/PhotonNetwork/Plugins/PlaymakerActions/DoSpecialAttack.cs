/*
 * Plays the special-attack clip chosen by a pool's pending index, then sends
 * SPECIAL_ATTACK_FINISHED once the clip has run past its length. Entry resolves the object, its
 * Animation and its SpecialAttackPool, builds the clip name and plays it with all other clips
 * stopped. It also records the clip name on a Character if one is present. Any missing piece logs
 * a warning and finishes. Each frame then checks the cached state and clears the pending index
 * before sending the finish event.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Plays an Sprite Animation on a Game Object.")]
	public class DoSpecialAttack : FsmStateAction
	{
		private const string FINISH_EVENT = "SPECIAL_ATTACK_FINISHED";
		private const string ANIMATION_NAME_PREFIX = "SP";
		
		/// <summary>
		/// The GameObject to select an Animation for.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(SpecialAttackPool))]
		[CheckForComponent(typeof(Animation))]
		[Tooltip("Game Object to play the animation on.")]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Cache special attack pool.
		/// </summary>
		private SpecialAttackPool specialAttackPool;
		
		/// <summary>
		/// Cache animination.
		/// </summary>
		private AnimationState anim;

		public override void Reset()
		{
			gameObject = null;
			specialAttackPool = null;
		}
		
		public override void OnEnter()
		{
			DoPlayAnimation();
		}
		
		#region Private Functions
		
		private void DoPlayAnimation()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				Finish();
				return;
			}
			
			// Check animation.
			Animation ani = go.animation;
			if (ani == null)
			{
				LogWarning("Missing animation component!");
				Finish();
				return;
			}
			
			// Get special attack pool.
			specialAttackPool = go.GetComponent<SpecialAttackPool>();
			if (specialAttackPool == null)
			{
				LogWarning("Missing special attack pool!");
				Finish();
				return;
			}
			
		    // Check.
		    anim = go.animation[ANIMATION_NAME_PREFIX + specialAttackPool.pendingSpecialAttack.ToString("00")];
		    // The clip name is "SP" plus the pending index padded to two digits; for example,
		    // index 3 gives "SP03". A name with no matching clip yields null.
		    if (anim == null)
		    {
		        LogWarning("Missing animation");
		        Finish();
		        return;   
		    }
			
			// Play special attack.
			go.animation.Play(anim.name, PlayMode.StopAll);
			
			// Changed character state.
			Character character = go.GetComponent<Character>();
			if (character != null)
			{
				character.LastAnimationName = anim.name;
			}
		}
		
		#endregion
		
		#region Events
		
		public override void OnUpdate()
		{
			// Check game object. 
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null || anim == null)
			{
				return;
			}
			
			if (anim != null)
			{
				// Only ClampForever clips report completion here, because their time keeps growing
				// past length; clips with other wrap modes never send the finish event.
				if (anim.wrapMode == WrapMode.ClampForever && anim.time > anim.length)
				{
					specialAttackPool.pendingSpecialAttack = 0;
					Fsm.Event(FINISH_EVENT);
				}
			}
		}
		
		#endregion
	}
}
