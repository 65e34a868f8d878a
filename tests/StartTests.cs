/*
 * Drives the game from its start screens with scripted commands passed to Game.Run, then reads the
 * SettingsManager singleton, PlayerPrefs, the loaded scene and the screen text that Game.Screen
 * returns. ChooseKariInNynorsk is shared by two tests: it starts the game, picks a female player
 * named kari with colour 3, switches to Nynorsk and goes on. SecondsToCity turns the time the City
 * takes to load into a number that two runs can compare. Each test starts the game itself, through
 * Game.Start, the helper or Game.ToCity.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	private const string PAGE = "/Root/GUI/Choose Page";

	private static void ChooseKariInNynorsk()
	{
		Game.Start();
		// The name is typed in lowercase, and the assertions below expect "Kari" in settings and
		// "KARI" on the poster.
		Game.Run("wait 3", "click " + PAGE + "/Person Female", "wait 2", "type " + PAGE + "/Input kari", "wait 2",
			"click " + PAGE + "/Color Picker/You/Colour 3", "wait 1", "click " + PAGE + "/Button Next", "wait 2",
			"click " + PAGE + "/Edit Language/Button Lang Nyno", "click " + PAGE + "/Button Next");
	}

	// Seconds of game time until the City is loaded.
	private static int SecondsToCity()
	{
		int seconds = 0;
		// The 60 cap makes a City that never loads return 60 instead of looping forever; if the
		// City loads during the fourth wait, the result is 4.
		while (Application.loadedLevelName != "City" && seconds < 60) {
			Game.Run("wait 1");
			seconds++;
		}
		return seconds;
	}

	[Fact]
	public void TheChoosePageKeepsThePlayersChoicesAndGoesOnToTheIntro()
	{
		ChooseKariInNynorsk();
		Game.Run("wait 3");

		SettingsManager settings = MonoSingleton<SettingsManager>.instance;
		Assert.Equal("Kari", settings.chosenName);
		Assert.Equal(GENDER.FEMALE, settings.chosenGender);
		Assert.Equal(SettingsManager.Language.nyno, settings.language);
		// The saved "settings" string must carry the language code, so the choice outlives the
		// session.
		Assert.Contains("nyno", PlayerPrefs.GetString("settings", ""));
		Assert.Equal("Intro", Application.loadedLevelName);
		// colour 3 is the player's, the next one the opponent's; the intro's posters show both
		Assert.Equal(((Material)Resources.Load("Materials/ColourPicker3")).color, settings.playerLightColour);
		Assert.Equal(((Material)Resources.Load("Materials/ColourPickerDark4")).color, settings.opponentDarkColour);
		Assert.NotEqual(settings.playerLightColour, settings.opponentLightColour);
		Assert.Contains("/Intro/Scene 1 - Silhouettes/Poster Player/Text Name: KARI", Game.Screen());
		Assert.Equal(settings.opponentLightColour, Engine.FindPath("/Intro/Scene 1 - Silhouettes/Poster Opponent/Border").GetComponent<tk2dSprite>().color);
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		Game.Start();
		// The typed text after "Input" is empty, so Next is clicked with no name.
		Game.Run("wait 3", "click " + PAGE + "/Person Female", "wait 2", "type " + PAGE + "/Input ", "wait 2",
			"click " + PAGE + "/Button Next", "wait 2");

		Assert.Equal(string.Empty, MonoSingleton<SettingsManager>.instance.chosenName);
		// A hidden colour picker shows that the page never moved past the name step.
		Assert.False(Engine.FindPath(PAGE + "/Color Picker").activeSelf);
		Assert.Equal("Choose", Application.loadedLevelName);
	}

	[Fact]
	public void TheIntroPlaysByItselfIntoTheCityAndItsSkipButtonGetsThereSooner()
	{
		ChooseKariInNynorsk();
		Game.Run("wait 3");
		int played = SecondsToCity();

		// The game is started afresh, so the skipped run is timed from the same point as the
		// played one.
		ChooseKariInNynorsk();
		Game.Run("wait 3", "click /Intro/Skip Button");
		int skipped = SecondsToCity();

		Assert.Equal("City", Application.loadedLevelName);
		// On failure the message reports both timings.
		Assert.True(skipped < played, skipped + " s skipped, " + played + " s played");
	}

	[Fact]
	public void ALoadedSceneHidesThePreloaderAndBindsItsGui()
	{
		Game.ToCity();

		Assert.True(MonoSingleton<GuiManager>.instance.isCityScene);
		Assert.Equal("City", PlayerPrefs.GetString("currentScene", ""));
		Assert.False(Engine.FindPath("/Persistent/SimplePreloader/Graphics Car").activeSelf);
	}
}
