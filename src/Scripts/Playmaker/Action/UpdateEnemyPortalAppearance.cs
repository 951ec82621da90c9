/*
 * PlayMaker action that looks up and stores the owner's Unit on entering the state. It exposes two
 * GameObject fields for the inspector. Reset clears gameObject and idleGameObject but not
 * halfGameObject.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("Update appearance.")]
	public class UpdateEnemyPortalAppearance : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Unit.")]
		public FsmOwnerDefault gameObject;

		public GameObject idleGameObject;

		public GameObject halfGameObject;

		private Unit unit;

		public override void Reset()
		{
			gameObject = null;
			idleGameObject = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			unit = go.GetComponent<Unit>();
		}
	}
}
