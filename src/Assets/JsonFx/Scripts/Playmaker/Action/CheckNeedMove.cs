/*
 * Raises sendEvent once the character's moving state matches yesOrNo, checking on entry and then
 * every frame until it fires.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Check if a character need move and send an event.")]
	public class CheckNeedMove : FsmStateAction
	{
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to check.")]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Need or not.
		/// </summary>
		[Tooltip("Need or not?")]
		public FsmBool yesOrNo;
		
		/// <summary>
		/// Event to send.
		/// </summary>
		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;

		// Caching.
		private Character character;
		
		public override void Reset()
		{
			gameObject = null;
			yesOrNo = null;
			sendEvent = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			character = go.GetComponent<Character>();
			
			DoCheckNeedMove();
		}
		
		public override void OnUpdate()
		{
			DoCheckNeedMove();
		}
		
		#region Private Functions
		
		private void DoCheckNeedMove()
		{
			// Moving means MoveDirection is anything but None. For example, yesOrNo true with
			// direction Left passes this test.
			if (character != null && (character.MoveDirection != Character.Direction.None) == yesOrNo.Value)
			{
				// While waiting for movement, a playing "Knockdown" animation holds the event
				// back; while waiting for a stop, the animation is ignored.
				if (!character.animation.IsPlaying("Knockdown") || !yesOrNo.Value)
				{
					Fsm.Event(sendEvent);
					Finish();
				}
			}
		}
		
		#endregion
	}
}
