// Stand-in for NGUI's EventDelegate: a named method on a MonoBehaviour, called through reflection.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate {
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(MonoBehaviour target, string methodName) {
		mTarget = target;
		mMethodName = methodName;
	}

	public void Execute() {
		mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(mTarget, null);
	}

	/// <summary>
	/// Null list throws; NGUI's does nothing.
	/// </summary>
	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate del in list.ToArray()) del.Execute();
	}
}
