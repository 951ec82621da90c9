/*
 * Playmaker action that, on entering its state, finds the TutorialObjectCollector on the owner
 * object and tells its tutorial manager to end the tutorial. It never calls Finish and sends no
 * event.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute("Game Logic - Tutorial")]
	
	
		public class EndTutorial : FsmStateAction
		{
			

		public FsmOwnerDefault ownerDefault;
		
		public override void Reset()
		{
			
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			TutorialObjectCollector collector = go.GetComponent<TutorialObjectCollector>();
			collector.tutorialManager.EndTutorial();
		}
		
		public override void OnExit()
		{

		}
		
		public override void OnFixedUpdate()
		{

		}
	}
}
