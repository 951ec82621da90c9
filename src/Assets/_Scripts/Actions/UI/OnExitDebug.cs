/*
 * When its state exits, sends the configured FSM event and writes a debug log line.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.ScriptControl)]
	[Tooltip("Check if a character can attack and send an event.")]
	public class OnExitDebug : FsmStateAction
	{
		public FsmEvent sendEvent;
		
		public override void OnExit()
		{	
			Fsm.Event(sendEvent);
			Debug.Log("OnExitDebug OnExit");
		}
	}
}
