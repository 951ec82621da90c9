/*
 * PlayMaker action that, on entering the state, caches the owner's Unit and its legacy Animation
 * component and sets Unit.LastAnimationName to "Idle". OnUpdate has an empty body.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("Update appearance.")]
	public class UpdateAppearance : FsmStateAction
	{
		private const string IDLE_ANIMATION_NAME = "Idle";
		private const string HALF_ANIMATION_NAME = "Half";

		[RequiredField]
		[Tooltip("Unit.")]
		public FsmOwnerDefault gameObject;

		private Unit unit;

		private Animation animation;

		public override void Reset()
		{
			gameObject = null;
			unit = null;
			animation = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			unit = go.GetComponent<Unit>();
			animation = go.animation;
			// Only the idle name constant is used here. HALF_ANIMATION_NAME is not read in this
			// class.
			unit.LastAnimationName = IDLE_ANIMATION_NAME;
		}

		public override void OnUpdate()
		{
		}
	}
}
