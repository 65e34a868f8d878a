// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM variables, the actions' base class, the state machine (named states with their
// actions and their transitions, event name to state) and the PlayMakerFSM component, which starts its machine when it starts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker {
	public class FsmFloat {
		public float Value;
		public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
	}

	public class FsmInt {
		public int Value;
		public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
	}

	public class FsmString {
		public string Value;
	}

	public class FsmVector3 {
		public Vector3 Value;
	}

	// The global variables, each made on its first use.
	public class FsmVariables {
		public static FsmVariables GlobalVariables = new FsmVariables();
		Dictionary<string, FsmVector3> vector3s = new Dictionary<string, FsmVector3>();

		public FsmVector3 GetFsmVector3(string name) {
			if (!vector3s.ContainsKey(name)) vector3s[name] = new FsmVector3();
			return vector3s[name];
		}
	}

	public abstract class FsmStateAction {
		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public void Finish() { }
	}

	public class FsmState {
		public string Name;
		public FsmStateAction[] Actions = new FsmStateAction[0];
		public Dictionary<string, string> Transitions = new Dictionary<string, string>();
	}

	public class Fsm {
		public string StartState;
		public FsmState[] States;
		FsmState active;

		// Enters the start state.
		public void Start() { Enter(StartState); }

		// Follows the current state's transition for the event, if it has one.
		public void Event(string eventName) {
			string next;
			if (active != null && active.Transitions.TryGetValue(eventName, out next)) Enter(next);
		}

		void Enter(string name) {
			active = Array.Find(States, s => s.Name == name);
			foreach (FsmStateAction action in active.Actions) action.OnEnter();
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActionCategoryAttribute : Attribute {
		public ActionCategoryAttribute(string category) { }
	}
}

public class PlayMakerFSM : MonoBehaviour {
	public HutongGames.PlayMaker.Fsm Fsm = new HutongGames.PlayMaker.Fsm();

	void Start() { Fsm.Start(); }
}
