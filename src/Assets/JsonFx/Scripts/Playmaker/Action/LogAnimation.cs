/*
 * On entry, writes animName into the character's LastAnimationName when a Character is found, and
 * does nothing afterward.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Check if a character need move and send an event.")]
	public class LogAnimation : FsmStateAction
	{
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to check.")]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Animation name.
		/// </summary>
		[UIHint(UIHint.Animation)]
		[Tooltip("The name of the animation to log in uni.")]
		public FsmString animName;
		
		// Caching.
		private Character character;
		
		/// <summary>
		/// Leaves gameObject and animName unchanged, unlike the other actions' Reset.
		/// </summary>
		public override void Reset()
		{
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			character = go.GetComponent<Character>();
			
			if (character != null)
			{
				character.LastAnimationName = animName.Value;
			}
		}
	}
}
