/*
 * Playmaker action that, on entering its state, sends the tutorial event when the user profile has
 * the tutorial active, otherwise the in-game event, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute("Game Logic - Tutorial")]
	public class CheckTutorial : FsmStateAction
	{
		
		[Tooltip("Event to send.")]
		public FsmEvent startInGameEvent;
		
		public FsmEvent startTutorialEvent;
		
		public override void OnEnter()
		{
			if(Manager.UserProfileManager.ActiveTutorial)
			{
				Fsm.Event(startTutorialEvent);
			}else{
				Fsm.Event(startInGameEvent);
			}
			Finish();
		}
	}
}
