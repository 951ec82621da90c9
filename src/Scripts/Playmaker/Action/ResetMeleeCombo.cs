/*
 * PlayMaker action that calls ResetCombo on the owner's MeleeAttack when it enters the state.
 * Objects without that component are left alone. OnEnter does not call Finish.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("Reset combo of melee attack.")]
	public class ResetMeleeCombo : FsmStateAction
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
			MeleeAttack meleeAttack = go.GetComponent<MeleeAttack>();
			if (meleeAttack != null) {
				meleeAttack.ResetCombo();
			}
		}
	}
}
