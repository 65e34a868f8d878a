using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, on a fresh engine and a fresh save folder.
public static class Game
{
	public static void Start()
	{
		// The new temporary folder is set after the reset, so every start begins with no saves
		// from an earlier test.
		Engine.Reset();
		Engine.PersistentDataPath = Directory.CreateTempSubdirectory("valg").FullName;
		Scenes.Start();
	}

	// Restarts the host's process as a player would: the same save folder, a new engine.
	public static void Restart()
	{
		// The folder is read before the reset and set again after it, so the new engine finds the
		// saves the old one wrote.
		string saves = Engine.PersistentDataPath;
		Engine.Reset();
		Engine.PersistentDataPath = saves;
		Scenes.Start();
	}

	// A new player's way to the City: the choose page (of a fresh start, or one already open), then the intro's skip button.
	public static void ToCity(string name = "Kari", bool isFreshStart = true)
	{
		if (isFreshStart) {
			Start();
		}
		Run("wait 3", "click /Root/GUI/Choose Page/Person Female", "wait 2", "type /Root/GUI/Choose Page/Input " + name, "wait 2",
			"click /Root/GUI/Choose Page/Color Picker/You/Colour 3", "wait 1", "click /Root/GUI/Choose Page/Button Next", "wait 2",
			"click /Root/GUI/Choose Page/Button Next", "wait 3", "click /Intro/Skip Button", "wait 8");
	}

	// From the City's start: closes the appointment news, takes the tutorial, then its Skip button; the city plays on.
	public static void SkipTutorial()
	{
		Run("wait 2", "click /Root/GUI/News Popup(Clone)/Close Button", "wait 3", "click /Root/GUI/Dilemma Popup(Clone)/Button Standard",
			"wait 3", "click /Root/GUI/Tutorial Skip Button", "wait 2");
	}

	public static void Run(params string[] commands)
	{
		// Commands run one after another in the given order, so each wait counts from the end of
		// the step before it.
		foreach (string command in commands) {
			Program.Run(command);
		}
	}

	public static string Screen()
	{
		// One line per shown element. Tests search the joined text or split it on newlines to
		// count lines.
		return string.Join("\n", Scenes.Screen());
	}
}
