/*
 * Prepares the battle on state entry. The game timer is reset and left paused, and the MP
 * generator's timer flag is switched on; EndGameResult switches the same flag off when the battle
 * ends. Either component may be missing, and that step is then skipped, but both owner objects
 * must resolve because they are used without null checks.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Game Logic - Main Game")]
	[Tooltip("Trigger the setting when game start")]
	public class StartInGame : FsmStateAction
	{
        [RequiredField]
        [Tooltip("Trigger Spawn Wave Timer")]
        public FsmOwnerDefault spawnTimerObject;

        [RequiredField]
        [Tooltip("Trigger MP Generator")]
        public FsmOwnerDefault mpGeneratorObject;

        private GameTimer gameTimer;
        private MPGenerator mpGenerator;
		
        public override void Reset()
		{
            spawnTimerObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
            Debug.Log("Start ingame");
            GameObject spawnTimer = Fsm.GetOwnerDefaultTarget(spawnTimerObject);
            gameTimer = spawnTimer.GetComponent<GameTimer>();
              
            if(gameTimer != null) {
                gameTimer.ResetTimer();
                gameTimer.PauseTimer();
            }
			
            GameObject mpObject = Fsm.GetOwnerDefaultTarget(mpGeneratorObject);		
            mpGenerator = mpObject.GetComponent<MPGenerator>();			
            if(mpGenerator != null)
                mpGenerator.TriggerTimer = true;
		}

        public override void OnExit()
        {
            
        }


	}
}
