using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Waits a random time between minTime and maxTime, then sends sendEvent.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Just go to hell.")]
	public class CountdownAction : FsmStateAction
	{
		/// <summary>
		/// Min time to count down.
		/// </summary>
		[HasFloatSlider(0, 10)]
		public FsmFloat minTime;
		
		/// <summary>
		/// Max time to count down.
		/// </summary>
		[HasFloatSlider(0, 10)]
		public FsmFloat maxTime;

		/// <summary>
		/// Event to send when the time is up.
		/// </summary>
		[RequiredField]
		public FsmEvent sendEvent;
		
		/// <summary>
		/// Remaining time.
		/// </summary>
		private float remainingTime;
		
		public override void Reset()
		{
			minTime = 0;
			maxTime = 0;
			sendEvent = null;
			remainingTime = 0;
		}
		
		public override void OnEnter()
		{
			// An inverted range finishes at once and sends nothing.
			if (minTime.Value > maxTime.Value) 
			{
				Finish();
				return;
			}

			remainingTime = Random.Range(minTime.Value, maxTime.Value);
		}
		
		public override void OnUpdate()
		{
			remainingTime -= Time.deltaTime;
			// remainingTime is never reset, so the event is sent again every frame while the state
			// stays active.
			if (remainingTime <= 0 && sendEvent != null)
			{
				Fsm.Event(sendEvent);
			}
		}
	}
}
