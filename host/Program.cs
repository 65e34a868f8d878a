using System;
using System.Globalization;
using UnityEngine;

// The start: does Unity's part (the scenes' root objects, the frame loop) and reads commands, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		StartHighscoreServer();
		Scenes.Start();

		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == string.Empty || line.StartsWith("#")) {
				continue;
			}
			try {
				Run(line);
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
		return 0;
	}

	// The highscore server's stand-in, where the game's setting points at this machine and no server answers yet.
	private static void StartHighscoreServer()
	{
		if (new Uri(ScriptManager.baseURL).Host != "127.0.0.1") {
			return;
		}
		try {
			new HighscoreServer(ScriptManager.baseURL, System.IO.Path.Combine(Application.persistentDataPath, "highscores.json"));
		} catch (System.Net.HttpListenerException) {
			// the port is taken: a server there answers
		}
	}

	public static void Run(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;

		switch (parts[0]) {
		case "wait":
			Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
			return;
		case "key":
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
			Engine.Frame();
			Engine.Frame();
			return;
		case "screen":
			foreach (string text in Scenes.Screen()) {
				Console.WriteLine(text);
			}
			return;
		case "click":
			UICamera.Click(Find(rest));
			break;
		case "send":
			Send(rest);
			break;
		case "drag":
			string[] by = SplitPath(rest, out GameObject dragged);
			UICamera.Drag(dragged, new Vector2(float.Parse(by[0], CultureInfo.InvariantCulture), float.Parse(by[1], CultureInfo.InvariantCulture)));
			break;
		case "type":
			string[] typed = SplitPath(rest, out GameObject input);
			input.GetComponent<UIInput>().Type(string.Join(" ", typed));
			break;
		default:
			Console.WriteLine("unknown command: " + parts[0]);
			return;
		}
		Engine.Frame();
	}

	// send PATH MESSAGE [ARG]: PATH may hold spaces, so it is the longest run of words that names an object.
	private static void Send(string rest)
	{
		string[] words = SplitPath(rest, out GameObject go);
		if (words.Length == 1) {
			go.SendMessage(words[0]);
		} else {
			go.SendMessage(words[0], Arg(string.Join(" ", words, 1, words.Length - 1)));
		}
	}

	private static string[] SplitPath(string rest, out GameObject go)
	{
		string[] words = rest.Split(' ');
		for (int i = words.Length; i > 0; i--) {
			go = Engine.FindPath(string.Join(" ", words, 0, i));
			if (go != null) {
				return words[i..];
			}
		}
		throw new ArgumentException("no object at " + rest);
	}

	private static object Arg(string arg)
	{
		if (arg.StartsWith("go:")) {
			return Find(arg.Substring(3));
		}
		if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int whole)) {
			return whole;
		}
		if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float number)) {
			return number;
		}
		return arg;
	}

	private static GameObject Find(string path)
	{
		GameObject go = Engine.FindPath(path);
		if (go == null) {
			throw new ArgumentException("no object at " + path);
		}
		return go;
	}
}
