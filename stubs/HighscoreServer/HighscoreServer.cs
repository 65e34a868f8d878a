// Stand-in for the game's online highscore server: answers ScriptManager's requests over HTTP on 127.0.0.1, entries kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.Json;

//   GET <base>list[?id=<entry id>]          -> <highscores><top10>entries</top10>[<positions>entries</positions>]</highscores>
//   GET <base>add?name=<name>&score=<score> -> <hash><id>entry id</id></hash>, or <error>reason</error> if refused
// An entry: <entry><position/><name/><points/><me/></entry>; positions holds the asked entry when it is below the top 10.
public class HighscoreServer
{
	public const int MAX_NAME_LENGTH = 24;

	public class Entry
	{
		public string id { get; set; }
		public string name { get; set; }
		public int points { get; set; }
	}

	private readonly HttpListener _listener = new HttpListener();
	private readonly string _file;
	private readonly List<Entry> _entries;

	// Serves at url ("http://127.0.0.1:<port>/"); throws HttpListenerException if the port is taken.
	public HighscoreServer(string url, string file)
	{
		_file = file;
		_entries = File.Exists(file) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file)) : new List<Entry>();
		_listener.Prefixes.Add(url);
		_listener.Start();
		_listener.BeginGetContext(Answer, null);
	}

	public void Stop()
	{
		_listener.Close();
	}

	private void Answer(IAsyncResult result)
	{
		HttpListenerContext context;
		try {
			context = _listener.EndGetContext(result);
			_listener.BeginGetContext(Answer, null);
		} catch (Exception) {
			return; // stopped
		}
		string path = context.Request.Url.AbsolutePath;
		string reply;
		lock (_entries) {
			if (path.EndsWith("/list")) {
				reply = List(context.Request.QueryString["id"]);
			} else if (path.EndsWith("/add")) {
				reply = Add(context.Request.QueryString["name"], context.Request.QueryString["score"]);
			} else {
				context.Response.StatusCode = 404;
				reply = "<error>unknown request</error>";
			}
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply);
		context.Response.ContentType = "text/xml; charset=utf-8";
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	// Highest points first; equal points keep the order they came in.
	private string List(string id)
	{
		List<Entry> ranked = _entries.OrderByDescending(e => e.points).ToList();
		StringBuilder xml = new StringBuilder("<highscores><top10>");
		for (int i = 0; i < ranked.Count && i < 10; i++) {
			xml.Append(EntryXml(ranked[i], i + 1, id));
		}
		xml.Append("</top10>");
		if (id != null) {
			xml.Append("<positions>");
			int index = ranked.FindIndex(e => e.id == id);
			if (index >= 10) {
				xml.Append(EntryXml(ranked[index], index + 1, id));
			}
			xml.Append("</positions>");
		}
		return xml.Append("</highscores>").ToString();
	}

	private static string EntryXml(Entry entry, int position, string id)
	{
		return "<entry><position>" + position + "</position><name>" + SecurityElement.Escape(entry.name) + "</name><points>" + entry.points +
			"</points><me>" + (entry.id == id ? "true" : "false") + "</me></entry>";
	}

	private string Add(string name, string score)
	{
		int points;
		name = (name ?? string.Empty).Trim();
		if (name.Length == 0 || name.Length > MAX_NAME_LENGTH || !int.TryParse(score, out points)) {
			return "<error>refused</error>";
		}
		Entry entry = new Entry { id = Guid.NewGuid().ToString("N"), name = name, points = points };
		_entries.Add(entry);
		File.WriteAllText(_file, JsonSerializer.Serialize(_entries));
		return "<hash><id>" + entry.id + "</id></hash>";
	}
}
