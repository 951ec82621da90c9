/*
 * Playmaker action that waits on the game core object until its UnitManager has summoned the hero
 * and its EnvManager has finished loading, then sends its event and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute("Tutorial")]
	[Tooltip("Load stage element")]
	public class LoadTutorialStage : FsmStateAction
	{

		[RequiredField]
		public FsmOwnerDefault gameCoreObject;
		

		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;

		UnitManager unitManager;
		EnvManager envManager;

		public override void Reset()
		{
			gameCoreObject = null;
			sendEvent = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameCoreObject);
			unitManager = go.GetComponent<UnitManager>();
			envManager = go.GetComponent<EnvManager>();
			// If the active state is GameEnd, the map selection scene is loaded as well; the
			// fixed-update polling still runs afterwards.
			if(Fsm.ActiveState.Name == "GameEnd")
			{
				Manager.SceneManager.LoadScene(Scene.MapSelection);
			}
		}

		public override void OnFixedUpdate()
		{
			if(unitManager != null && unitManager.IsSummonedHero && envManager.IsFinishLoad)
			{					
				Fsm.Event(sendEvent);
				Finish();							
			}
			
		}
	}
}
