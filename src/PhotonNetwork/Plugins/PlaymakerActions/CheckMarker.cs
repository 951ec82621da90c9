/*
 * Waits until a summoning spell reports ReachedMarker, checking on entry and on each fixed step,
 * then sends summoningEvent and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Check if a character can attack and send an event.")]
	public class CheckMarker : FsmStateAction
	{
		// Common.
		[RequiredField()]
		[CheckForComponent(typeof(SummoningSpell))]
		public FsmOwnerDefault gameObject;
		
		public FsmEvent summoningEvent;

		// Caching.
		private SummoningSpell summoningSpell;
		
		public override void Reset()
		{
			gameObject = null;
			summoningEvent = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			summoningSpell = go.GetComponent<SummoningSpell>();
			DoCheckMarker();
		}
		
		public override void OnFixedUpdate()
		{
			DoCheckMarker();
		}
		
		#region Private Functions
		
		private void DoCheckMarker()
		{
			// Until the marker is reached, the state stays active and nothing is sent.
			if (summoningSpell.ReachedMarker)
			{
				Fsm.Event(summoningEvent);
				Finish();
				return;
			}
		}
		
		#endregion
	}
}
