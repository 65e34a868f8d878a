using UnityEngine;

// Short forms for the debug log.
public static class D
{
	public static void Log(string message) {
		Debug.Log(message);
	}

	public static void Warn(string message) {
		Debug.LogWarning(message);
	}

	public static void Err(string message) {
		Debug.LogError(message);
	}
}
