using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Sends visibleEvent or invisibleEvent once on entry, based only on whether the object's
	/// renderer is enabled.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class CheckVisibility : FsmStateAction
	{
		/// <summary>
		/// The character to cool down.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Visible event.
		/// </summary>
		[Tooltip("Event to send when visible.")]
		public FsmEvent visibleEvent;
		
		/// <summary>
		/// Invisible event.
		/// </summary>
		[Tooltip("Event to send when invisible.")]
		public FsmEvent invisibleEvent;

		public override void Reset()
		{
			gameObject = null;
			visibleEvent = null;
			invisibleEvent = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// An object without a renderer sends neither event. The action never finishes.
			if (go != null && go.renderer != null)
			{
				if (go.renderer.enabled)
				{
					if (visibleEvent != null)
					{
						Fsm.Event(visibleEvent);
					}
				}
				else
				{
					if (invisibleEvent != null)
					{
						Fsm.Event(invisibleEvent);
					}
				}
			}
		}
	}
}
