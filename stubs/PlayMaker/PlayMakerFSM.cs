// Stand-in for PlayMaker's PlayMakerFSM component: owns an Fsm, starts it before the first frame and
// runs its active state's actions on Update and FixedUpdate.
using HutongGames.PlayMaker;
using UnityEngine;

[StandIn]
public class PlayMakerFSM : MonoBehaviour {
	Fsm mFsm;

	public Fsm Fsm { get { if (mFsm == null) mFsm = new Fsm(gameObject); return mFsm; } }
	public FsmVariables FsmVariables { get { return Fsm.Variables; } }
	public string ActiveStateName { get { return Fsm.ActiveStateName; } }

	public void SendEvent(string eventName) { Fsm.Event(eventName); }

	public static void BroadcastEvent(string eventName) {
		foreach (PlayMakerFSM fsm in FindObjectsOfType(typeof(PlayMakerFSM))) fsm.SendEvent(eventName);
	}

	void Start() { Fsm.Start(); }
	void Update() { Fsm.Update(); }
	void FixedUpdate() { Fsm.FixedUpdate(); }
}
