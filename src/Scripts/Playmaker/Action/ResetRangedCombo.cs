/*
 * PlayMaker action that calls ResetCombo on the owner's RangedAttack when the state is entered.
 * Without that component it does nothing, and it does not call Finish.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("Reset combo of ranged attack.")]
	public class ResetRangedCombo : FsmStateAction
	{
		[RequiredField()]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;

		public override void Reset()
		{
			gameObject = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			RangedAttack rangedAttack = go.GetComponent<RangedAttack>();
			if (rangedAttack != null) {
				rangedAttack.ResetCombo();
			}
		}
	}
}
