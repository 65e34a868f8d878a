/*
 * Drives the game from edited saves to a period's end, then checks the election page, its result
 * page, the game-complete page and the highscore list. Each test gets its own HighscoreServer on a
 * free loopback port, and HIGHSCORE_URL points the game at it; Dispose stops the server and clears
 * the variable. The three saves are built once, by the first FromSave call, into a static
 * dictionary of folders that every test in the class shares. Each test then runs on a fresh copy
 * of one folder. The highscore tests reach the game-complete page through ToGameComplete, after
 * seeding the server with Add.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

// A period's end: the election, its result, the game's end with its score, and the highscore list on the server's stand-in.
public class ElectionTests : IDisposable
{
	private const string RESULT = "/Root/GUI/Election Result Page(Clone)";
	private const string COMPLETE = "/Root/GUI/Game Complete Page(Clone)";

	/// <summary>
	/// Prefix of the empty plots of period 1; Build appends a plot's name and clicks its Collider
	/// child.
	/// </summary>
	private const string PLOTS = "/City/Buildings/Period 1/New Building - ";

	// The save folders, made once from one city: as the game saves it a few days before a period's end, at top speed.
	private static Dictionary<string, string> saves;

	private readonly string url;
	private readonly HighscoreServer server;

	// Each test has its own highscore server, on a free port that the game's setting points at.
	public ElectionTests()
	{
		// Binding to port 0 has the OS pick a free loopback port; the listener is only used to
		// read that number and is stopped before the server is made on it.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		// This sets the variable for the whole process, so Dispose clears it after each test.
		Environment.SetEnvironmentVariable("HIGHSCORE_URL", url);
		// Each server keeps its list in a file inside its own new temp folder, so entries added in
		// one test don't appear in another.
		server = new HighscoreServer(url, Path.Combine(Directory.CreateTempSubdirectory("highscores").FullName, "highscores.json"));
	}

	public void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("HIGHSCORE_URL", null);
	}

	// The tutorial skipped, then: nothing built, the school built, and the buildings that the last election requires.
	private static void MakeSaves()
	{
		// Order matters: each Save snapshots the city as built so far, so the school save also has
		// the skipped tutorial, and the last save holds every building before it.
		saves = new Dictionary<string, string>();
		Game.ToCity();
		Game.SkipTutorial();
		Save("nothing built", 1);
		Build(PLOTS + "1.1 School", 1);
		Save("school", 1);
		Build(PLOTS + "3.3 Business District 1", 1);
		Build(PLOTS + "1.2 Service 1", 1);
		Build(PLOTS + "2.1 Culture 1", 1);
		// This plot sits under Period 2's buildings; the 2 is the item it takes in the choose
		// panel, not a period.
		Build("/City/Buildings/Period 2/New Building - 4.1 Service 2", 2);
		// Saved just before the end of period 3, so its election is the last one and a win ends
		// the game.
		Save("required buildings", 3);
	}

	private static void Build(string plot, int item)
	{
		// The plot's collider opens the choose panel, whose Button Item N builds that item; each
		// wait gives the panel time to open and the build time to finish.
		Game.Run("click " + plot + "/Collider", "wait 2", "click /Root/GUI/Choose Building Panel(Clone)/Button Item " + item, "wait 2");
	}

	private static void Save(string name, int period)
	{
		// SaveCity fills cityJSON, which the lines below edit before it is written to PlayerPrefs.
		MonoSingleton<SaveGameManager>.instance.SaveCity();
		JSONNode city = MonoSingleton<SaveGameManager>.instance.cityJSON;
		// Just under period × YEARS_PER_PERIOD, where that period ends, so the election comes soon
		// after the restart; period 3 gives 3 × YEARS_PER_PERIOD − 0.01.
		float end = period * TimeManager.YEARS_PER_PERIOD - 0.01f;
		city["TimeManager"]["currentPercent"].AsFloat = end;
		city["TimeManager"]["currentSpeed"].AsInt = 10;
		// the incidents of the years between have come and gone
		JSONNode incidents = city["IncidentManager"];
		// next counts the scheduled incidents whose Value falls before end; it becomes the
		// manager's index of the next incident, and if every one falls before end, hasReachedEnd
		// is set.
		int next = 0;
		for (int i = 0; i < incidents["incidents"].Count; i++) {
			next += incidents["incidents"][i]["Value"].AsFloat < end ? 1 : 0;
		}
		incidents["currentDictIndex"].AsInt = next;
		incidents["hasReachedEnd"].AsBool = next == incidents["incidents"].Count;
		// The incident manager's own clocks move to the same point as the time manager's.
		incidents["currentTimePerc"].AsFloat = incidents["percSinceUpdate"].AsFloat = end;
		// The first-time building flags and the open popup's ID are cleared, so none of them is
		// pending when the city resumes.
		incidents["isFirstBuildingIncident"].AsBool = incidents["isFirstBuildingCoverageDrop"].AsBool = false;
		incidents["isFirstBuildingCoverageUpgrade"].AsBool = false;
		city["GuiManager"]["currentPopupIncidentID"] = string.Empty;
		// The edited city is written to PlayerPrefs before the data folder is copied, so the copy
		// holds the edit.
		PlayerPrefs.SetString("city", city.ToString());
		saves[name] = Copy(Engine.PersistentDataPath);
	}

	private static string Copy(string from)
	{
		// Only the files at the top of the folder are copied; subfolders are left out.
		string folder = Directory.CreateTempSubdirectory("valg").FullName;
		foreach (string file in Directory.GetFiles(from)) {
			File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		}
		return folder;
	}

	// The game started again from the save, and played on.
	private static void FromSave(string name)
	{
		// Lazy: the first test that needs a save builds all three, and every later test reuses
		// them.
		if (saves == null) {
			MakeSaves();
		}
		// A new copy for each test, so the game's own writes to its data folder never change the
		// stored saves.
		Engine.PersistentDataPath = Copy(saves[name]);
		Game.Restart();
		Game.Run("wait 2", "click /Root/GUI/Blocker");
	}

	private static void WaitFor(Type page)
	{
		// Polls once per game second, for up to 40 tries, until a page of that type exists, then
		// waits 2 more so it can finish opening. If the page never comes, the method returns
		// anyway and the test's asserts fail.
		for (int i = 0; i < 40 && UnityEngine.Object.FindObjectOfType(page) == null; i++) {
			Game.Run("wait 1");
		}
		Game.Run("wait 2");
	}

	// The first election lost (no school), then its result page's Next.
	private static void ToGameComplete()
	{
		FromSave("nothing built");
		WaitFor(typeof(ElectionResultPage));
		Game.Run("click " + RESULT + "/Button Standard");
		WaitFor(typeof(GameCompletePage));
	}

	// Another player's entry on the server.
	private void Add(string name, int score)
	{
		// A blocking GET on the server's add endpoint, so the entry is in the list before the game
		// submits.
		new HttpClient().GetStringAsync(url + "add?name=" + name + "&score=" + score).Wait();
	}

	// The list's rows as shown: rank, name and points.
	private static List<string> Rows(string list)
	{
		List<string> rows = new List<string>();
		foreach (Transform entry in Engine.FindPath(list).transform) {
			// Each row is the entry's Text Rank, Text Name and Text Score texts joined by spaces,
			// e.g. "1. P10 10 000 000".
			rows.Add(string.Join(" ", new[] { "Text Rank", "Text Name", "Text Score" }.Select(t => entry.Find(t).GetComponent<tk2dTextMesh>().text)));
		}
		return rows;
	}

	[Fact]
	public void APeriodsEndOpensTheElectionAndAnElectionLostForAMissingSchoolEndsTheGame()
	{
		FromSave("nothing built");
		Game.Run("wait 5");
		// Checked after a fixed 5-second wait, because the election page comes well before its
		// result page.
		Assert.Contains("/Root/GUI/Election Page(Clone)/0 Title: Valget i 2019", Game.Screen());
		Assert.Contains("/Root/GUI/Election Page(Clone)/1 Player/Bar/Percentage: ", Game.Screen());
		Assert.False(MonoSingleton<GameManager>.instance.isPlaying);
		// The losing track already plays on the election page, before the result is shown.
		Assert.Contains(AudioSourceController.Music, source => source.clip != null && source.clip.name == "Election_lose");

		WaitFor(typeof(ElectionResultPage));
		Assert.Contains(RESULT + "/Title/Text Title: Du tapte valget", Game.Screen());
		Assert.Contains("en skole.", Game.Screen());
		Assert.Contains(RESULT + "/Star Banner/Text Subtitle: Du klarte 0 av 3 perioder.", Game.Screen());

		Game.Run("click " + RESULT + "/Button Standard");
		WaitFor(typeof(GameCompletePage));
		// Next on the result page destroys it before the game-complete page opens.
		Assert.Null(Engine.FindPath(RESULT));
		Assert.Contains(COMPLETE + "/Title/Text Title: Spillet er over", Game.Screen());
		Assert.Contains(COMPLETE + "/Text Body: Du tapte valget. Send inn poengsummen og prøv igjen!", Game.Screen());
	}

	[Fact]
	public void AWonElectionGoesOnToTheBudgetPage()
	{
		FromSave("school");
		WaitFor(typeof(ElectionResultPage));
		Assert.Contains(RESULT + "/Title/Text Title: Du ble gjenvalgt!", Game.Screen());
		Assert.Contains(RESULT + "/Star Banner/Text Subtitle: Periode 1 av 3 er fullført!", Game.Screen());

		Game.Run("click " + RESULT + "/Button Standard", "wait 2");
		Assert.NotNull(Engine.FindPath("/Root/GUI/Budget Page(Clone)"));
	}

	[Fact]
	public void TheLastWonElectionEndsTheGameWithItsScore()
	{
		FromSave("required buildings");
		WaitFor(typeof(GameCompletePage));
		// After the last election is won, the game goes straight to the game-complete page, and no
		// result page is left.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ElectionResultPage)));
		Assert.Contains(COMPLETE + "/Title/Text Title: Gratulerer!", Game.Screen());
		Assert.Contains(COMPLETE + "/Text Body: Du styrte byen gjennom tre perioder! Send inn poengsummen din.", Game.Screen());
		Assert.NotEqual("0", Engine.FindPath(COMPLETE + "/Text Score").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void ASubmittedNameIsListedWithItsScoreRankedByPoints()
	{
		Add("Per", 1000);
		ToGameComplete();
		// The game's score is read before submitting, so the row can be compared with it.
		string score = Engine.FindPath(COMPLETE + "/Text Score").GetComponent<tk2dTextMesh>().text;

		Game.Run("click " + COMPLETE + "/Button Submit", "wait 2", "type " + COMPLETE + "/Input Ola Nordmann", "wait 5");
		// Points are shown with a space between thousands, so 1000 reads "1 000"; the submitted
		// score must rank above it.
		Assert.Equal(new[] { "1. Ola Nordmann " + score, "2. Per 1 000" }, Rows(COMPLETE + "/Highscore"));
	}

	[Fact]
	public void APlayerBelowTheTopTenSeesTheTopTenThenTheirOwnPlace()
	{
		for (int i = 1; i <= 10; i++) {
			// Ten scores from 1 000 000 to 10 000 000, all above what the lost game earns, so the
			// player comes eleventh.
			Add("P" + i, 1000000 * i);
		}
		ToGameComplete();
		Game.Run("click " + COMPLETE + "/Button Submit", "wait 2", "type " + COMPLETE + "/Input Ola", "wait 5");
		List<string> rows = Rows(COMPLETE + "/Highscore");
		// Ten top rows, plus one row for the player's own place.
		Assert.Equal(11, rows.Count);
		Assert.Equal("1. P10 10 000 000", rows[0]);
		Assert.StartsWith("11. Ola ", rows[10]);
	}

	[Fact]
	public void ARefusedNameShowsTheGamesErrorAndNoList()
	{
		ToGameComplete();
		Game.Run("click " + COMPLETE + "/Button Submit", "wait 2");
		// A name of blanks only, typed straight into the UIInput component.
		Engine.FindPath(COMPLETE + "/Input").GetComponent<UIInput>().Type("   ");
		Game.Run("wait 3");
		Assert.Contains(COMPLETE + "/Input/Label: Dette navnet er ikke tillatt.", Game.Screen());
		Assert.False(Engine.FindPath(COMPLETE + "/Highscore").activeSelf);

		// the player submits again, with a name the server takes: the list is shown, and no reply's handler is left behind
		Game.Run("type " + COMPLETE + "/Input Ola", "wait 5");
		Assert.Single(Rows(COMPLETE + "/Highscore"));
		// The private addEntryCallback field, read by reflection, must be null once the accepted
		// reply has been handled.
		Assert.Null(typeof(ScriptManager).GetField("addEntryCallback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScriptManager.instance));
	}

	[Fact]
	public void WithoutTheServerTheGamesEndSaysSoAndOffersNoSubmit()
	{
		// The server is stopped before the game reaches its end, so the page is built with no
		// server to submit to.
		server.Stop();
		ToGameComplete();
		Assert.Contains(COMPLETE + "/Text Body: Du tapte valget. Prøv igjen!", Game.Screen());
		Assert.False(Engine.FindPath(COMPLETE + "/Button Submit").activeSelf);
	}

	[Fact]
	public void TheHighscorePageListsTheTopTen()
	{
		for (int i = 1; i <= 11; i++) {
			// Eleven entries from 1 000 to 11 000; the page keeps the top ten, so P1 is dropped.
			Add("P" + i, 1000 * i);
		}
		FromSave("nothing built");
		// The send command calls OpenHighscorePage on the persistent GuiManager object.
		Game.Run("send /Persistent/GuiManager OpenHighscorePage", "wait 1");
		List<string> rows = Rows("/Highscore Page(Clone)/Highscore");
		Assert.Equal(10, rows.Count);
		Assert.Equal("1. P11 11 000", rows[0]);
		Assert.Equal("10. P2 2 000", rows[9]);
	}
}
