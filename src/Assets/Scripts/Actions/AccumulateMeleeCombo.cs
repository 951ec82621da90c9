/*
 * PlayMaker state action that, on entering its state, resolves the target object and tells its
 * MeleeAttack component to accumulate a combo; an object without that component is left alone.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory((ActionCategory)15)]
	[Tooltip("Accumulate combo of melee attack.")]
	public class AccumulateMeleeCombo : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;
		
		public override void Reset()
		{
			this.gameObject = null;
		}
		public override void OnEnter()
		{
			GameObject go = this.Fsm.GetOwnerDefaultTarget(gameObject);
			MeleeAttack unit = go.GetComponent<MeleeAttack>();
			if( unit != null ) {
				unit.AccumulateCombo();
			}
		}
	}
}
