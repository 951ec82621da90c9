/*
 * PlayMaker action that writes moveDirection into the target's Character.MoveDirection and
 * finishes in the same OnEnter. A missing object or Character is skipped silently.
 * RefreshCharacterDirection reads this value to flip the unit's facing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip(" on a Game Object.")]
	public class SetMoveDirection : FsmStateAction
	{
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		public FsmOwnerDefault characterObject;

		[RequiredField]
		public Character.Direction moveDirection;

		public override void Reset()
		{
			characterObject = null;
			// The default is None, which RefreshCharacterDirection treats as the resting facing.
			moveDirection = Character.Direction.None;
		}
		
		public override void OnEnter()
		{
			DoSetMoveDirection();			
			Finish();
		}
		
		private void DoSetMoveDirection()
		{
			var go = Fsm.GetOwnerDefaultTarget(characterObject);
			if (go != null)
			{
				Character character = go.GetComponent<Character>();
				if (character != null)
				{
					character.MoveDirection = moveDirection;
				}
			}
		}
	}
}
