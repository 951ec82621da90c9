// Stand-in for PlayMaker (HutongGames.PlayMaker): an Fsm runs states made of FsmStateActions, takes
// transitions on events (FINISHED when every action of the state has finished) and keeps variables.
// FSM graphs are engine assets: the host builds the states with AddState, AddAction and AddTransition.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker {
	public class Fsm {
		readonly List<FsmState> states = new List<FsmState>();
		readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
		public readonly FsmVariables Variables = new FsmVariables();
		int entries;
		public GameObject Owner { get; private set; }
		public FsmState ActiveState { get; private set; }
		public string ActiveStateName { get { return ActiveState == null ? "" : ActiveState.Name; } }

		public Fsm(GameObject owner) { Owner = owner; }

		public FsmState AddState(string name) {
			FsmState state = new FsmState(this, name);
			states.Add(state);
			return state;
		}

		public void AddGlobalTransition(string eventName, string toState) { globalTransitions[eventName] = toState; }

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault) {
			return ownerDefault == null || ownerDefault.GameObject == null ? Owner : ownerDefault.GameObject.Value;
		}

		public FsmFloat GetFsmFloat(string name) { return Variables.GetFsmFloat(name); }

		public void Event(string eventName) { Event(new FsmEvent(eventName)); }

		public void Event(FsmEvent fsmEvent) {
			if (fsmEvent == null || ActiveState == null) return;
			string to;
			if (!ActiveState.transitions.TryGetValue(fsmEvent.Name, out to) && !globalTransitions.TryGetValue(fsmEvent.Name, out to)) return;
			FsmState next = states.Find(s => s.Name == to);
			if (next == null) throw new InvalidOperationException("No state named " + to);
			foreach (FsmStateAction a in ActiveState.actions) a.OnExit();
			Enter(next);
		}

		internal void Start() { if (ActiveState == null && states.Count > 0) Enter(states[0]); }
		internal void Update() { Run(a => a.OnUpdate()); }
		internal void FixedUpdate() { Run(a => a.OnFixedUpdate()); }

		void Enter(FsmState state) {
			ActiveState = state;
			entries++;
			foreach (FsmStateAction a in state.actions) a.Finished = false;
			Run(a => a.OnEnter());
		}

		void Run(Action<FsmStateAction> step) {
			FsmState state = ActiveState;
			int entry = entries;
			if (state == null) return;
			foreach (FsmStateAction a in state.actions.ToArray()) {
				if (!a.Finished) step(a);
				if (entries != entry) return;
			}
			if (state.actions.TrueForAll(a => a.Finished)) Event(FsmEvent.Finished);
		}
	}

	public class FsmState {
		readonly Fsm fsm;
		internal readonly List<FsmStateAction> actions = new List<FsmStateAction>();
		internal readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
		public readonly string Name;

		internal FsmState(Fsm fsm, string name) { this.fsm = fsm; Name = name; }

		public T AddAction<T>() where T : FsmStateAction, new() {
			T action = new T();
			action.Fsm = fsm;
			action.Reset();
			actions.Add(action);
			return action;
		}

		public FsmState AddTransition(string eventName, string toState) {
			transitions[eventName] = toState;
			return this;
		}
	}

	public class FsmStateAction {
		public Fsm Fsm { get; internal set; }
		internal bool Finished;

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnFixedUpdate() { }
		public virtual void OnExit() { }
		public void Finish() { Finished = true; }
		public void LogWarning(string text) { Debug.LogWarning(GetType().Name + ": " + text); }
		public void LogError(string text) { Debug.LogError(GetType().Name + ": " + text); }
	}

	public class FsmEvent {
		public static readonly FsmEvent Finished = new FsmEvent("FINISHED");
		public readonly string Name;
		public FsmEvent(string name) { Name = name; }
	}

	/// <summary>
	/// The stub has no OwnerOption, so a missing GameObject means the owner; PlayMaker's
	/// FsmOwnerDefault chooses by its OwnerOption instead.
	/// </summary>
	public class FsmOwnerDefault {
		public FsmGameObject GameObject;
	}

	public class FsmFloat {
		public float Value;
		public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
	}

	public class FsmInt {
		public int Value;
	}

	public class FsmBool {
		public bool Value;
		public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
	}

	public class FsmString {
		public string Value;
		public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
	}

	public class FsmGameObject {
		public GameObject Value;
		public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
	}

	public class FsmVariables {
		readonly Dictionary<string, object> variables = new Dictionary<string, object>();

		/// <summary>
		/// An unknown name creates and keeps a new variable here, while PlayMaker's GetFsmFloat and
		/// its kin give null for a variable the FSM does not define.
		/// </summary>
		T Get<T>(string name) where T : class, new() {
			object v;
			if (!variables.TryGetValue(name, out v)) variables[name] = v = new T();
			return (T)v;
		}

		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
	}
}
