/*
 * PlayMaker action that instantiates the effect prefab at the owner Unit's UnitTransform position
 * plus the position offset, at depth -8 with no rotation. OnEnter does not call Finish.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("Update appearance.")]
	public class ShowEffect : FsmStateAction
	{
		[Tooltip("Unit.")]
		[RequiredField]
		public FsmOwnerDefault gameObject;

		public GameObject effect;

		public Vector2 position;

		private Unit unit;

		public override void Reset()
		{
			gameObject = null;
			position = Vector2.zero;
			unit = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			unit = go.GetComponent<Unit>();
			DoShowEffect();
		}

		private void DoShowEffect() {
			// The local position shadows the field. this.position is the offset added to the
			// unit's x and y.
			Vector3 position = new Vector3(unit.UnitTransform.position.x + this.position.x, unit.UnitTransform.position.y + this.position.y, -8);
			GameObject.Instantiate(effect, position, Quaternion.identity);
		}
	}
}
