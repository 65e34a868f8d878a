using System;
using System.Collections;
using UnityEngine;

// The web client of the online highscore list. The server's base URL comes from the setting
// HIGHSCORE_URL (default: this machine). Requests:
//   GET <base>list[?id=<entry id>]          -> <highscores><top10><entry>..</entry></top10><positions>..</positions></highscores>
//   GET <base>add?name=<name>&score=<score> -> <hash><id>..</id></hash>, or <error>..</error> if refused
// Each reply's XML goes to getListCallback / addEntryCallback; a failed request as <error>message</error>.
public class ScriptManager : MonoSingleton<ScriptManager>
{
	/// <summary>
	/// Used whenever HIGHSCORE_URL is unset or empty; every request URL is this base plus "list" or
	/// "add", so the base must end with a slash.
	/// </summary>
	private const string DEFAULT_URL = "http://127.0.0.1:8737/";

	public event Action<string> getListCallback;
	public event Action<string> addEntryCallback;

	public static string baseURL {
		get {
			string url = Environment.GetEnvironmentVariable("HIGHSCORE_URL");
			return string.IsNullOrEmpty(url) ? DEFAULT_URL : url;
		}
	}

	// The game only goes online for the highscore list: connected when its server answers.
	public bool IsInternetConnected() {
		if (Application.internetReachability == NetworkReachability.NotReachable) return false;
		WWW www = new WWW(baseURL + "list");
		while (!www.isDone) {}
		return string.IsNullOrEmpty(www.error);
	}

	public void GetHighscore(string entryId = null) {
		string url = baseURL + "list";
		if (entryId != null) {
			// Escaped so that an id containing & or = stays one query value.
			url += "?id=" + Uri.EscapeDataString(entryId);
		}
		StartCoroutine(Request(url, true));
	}

	public void AddHighscoreEntry(string name, int score) {
		StartCoroutine(Request(baseURL + "add?name=" + Uri.EscapeDataString(name) + "&score=" + score, false));
	}

	private IEnumerator Request(string url, bool isList) {
		WWW www = new WWW(url);
		yield return www;

		string reply = www.text;
		if (!string.IsNullOrEmpty(www.error)) {
			D.Warn("Highscore request failed: " + url + " : " + www.error);
			// A failed request is wrapped as <error> so listeners always get XML in the same shape
			// as a refused add.
			reply = "<error>" + www.error + "</error>";
		}

		// The handler is read only when the reply arrives, so a handler subscribed while the
		// request is running still receives it.
		Action<string> callback = isList ? getListCallback : addEntryCallback;
		if (callback != null) {
			callback(reply);
		}
	}
}
