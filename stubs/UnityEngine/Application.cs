// Stand-in for UnityEngine.Application, Time, Screen and Debug (Unity engine): levels, quit, game time, a fixed screen, logging.
using System;

namespace UnityEngine {
	public static class Application {
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevel(name); }
		public static void Quit() { Engine.HasQuit = true; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction { }

	public static class Time {
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.FrameTime; } }
		// Game time too: frames run as fast as the machine goes.
		public static float realtimeSinceStartup { get { return Engine.time; } }
	}

	public static class Screen {
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Debug {
		public static bool isDebugBuild { get { return false; } }
		// Plain logs are dropped; warnings, errors and exceptions go to stderr.
		public static void Log(object message) { }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}
}
