/*
 * PlayMaker state action that, on entering its state, resolves the target object and tells its
 * RangedAttack component to accumulate a combo; an object without that component is left alone.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory((ActionCategory)15)]
	[Tooltip("Accumulate combo of melee attack.")]
	public class AccumulateRangedCombo : FsmStateAction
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
			RangedAttack unit = go.GetComponent<RangedAttack>();
			if( unit != null ) {
				unit.AccumulateCombo();
			}
		}
	}
}
