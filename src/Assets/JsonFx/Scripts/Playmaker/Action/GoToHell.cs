/*
 * On entering the state, looks up the target's Unit and calls GoToHell once; there is no per-frame
 * work and the action never finishes itself.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Just go to hell.")]
	public class GoToHell : FsmStateAction
	{
		/// <summary>
		/// The character going to hell.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Unit))]
		[Tooltip("Character going to hell.")]
		public FsmOwnerDefault gameObject;
		
		public override void Reset()
		{
			gameObject = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			Unit unit = go.GetComponent<Unit>();
			unit.GoToHell();
		}
	}
}
