// Stand-in for UnityEngine.Input and the GUI Event (Unity engine): keys fed by Engine.PressKey for one frame; no GUI events.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		/// <summary>
		/// Settable here; Unity's Input.mousePosition is read-only.
		/// </summary>
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void Press(KeyCode key) { pressed.Add(key); }
		// A pressed key is down during the next frame and up during the one after.
		internal static void NextFrame() {
			up = down;
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}
		internal static void Clear() { pressed.Clear(); down.Clear(); up.Clear(); }
	}

	public enum KeyCode { Return = 13, Escape = 27 }

	// Only OnGUI has a current event; the scripts test it outside OnGUI, where it is null.
	public class Event {
		public static Event current { get { return null; } }
		public EventType type;
		public KeyCode keyCode;
	}

	public enum EventType { keyDown }
}
