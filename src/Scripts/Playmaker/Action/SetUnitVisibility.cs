/*
 * PlayMaker action that sets the target Unit's IsVisible to the visible value and finishes in the
 * same OnEnter. The value before the change is stored in initialVisibility. A missing Unit logs an
 * error and changes nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip(" on a Game Object.")]
	public class SetUnitVisibility : FsmStateAction
	{
		[RequiredField()]
		[CheckForComponent(typeof(Unit))]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("Should the object be set to visible or invisible?")]
		public FsmBool visible;
		
		[Tooltip("Resets to the initial visibility once\nit leaves the state")]
		public bool resetOnExit;

		private Unit unit;
		
		private bool initialVisibility;
		
		public override void Reset()
		{
			gameObject = null;
			// The bool is converted to an FsmBool, so the default is to hide the unit.
			visible = false;
			resetOnExit = true;
			unit = null;
			initialVisibility = false;
		}
		
		public override void OnEnter()
		{
			DoSetVisibility(Fsm.GetOwnerDefaultTarget(gameObject));			
			Finish();
		}
		
		private void DoSetVisibility(GameObject go)
		{
			// A null target returns without logging. OnEnter still calls Finish afterwards.
			if (go == null)
			{
				return;
			}
			unit = go.GetComponent<Unit>();
			if (unit == null)
			{
				LogError("Missing Component!");
				return;
			}
			initialVisibility = unit.IsVisible;
			unit.IsVisible = visible.Value;
		}
	}
}
