// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM variables, the actions' base class and the PlayMakerFSM component. The state
// machines themselves were assets of the scenes, which are not here, so an Fsm has no states: events and starts change nothing.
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

	public class Fsm {
		public void Event(string eventName) { }
		public void Start() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActionCategoryAttribute : Attribute {
		public ActionCategoryAttribute(string category) { }
	}
}

public class PlayMakerFSM : MonoBehaviour {
	public HutongGames.PlayMaker.Fsm Fsm = new HutongGames.PlayMaker.Fsm();
}
