/*
 * Tests time, population, jobs, wages, speed, pause, quitting and sound in the City, each starting
 * from Game.ToCity and advancing the game with "wait n" commands. PlayingAtTopSpeed sets up the
 * common case: tutorial skipped, the GameManager debug flag on, and four speed clicks, which the
 * first test checks against currentSpeed 10. The tests then read state directly from the
 * TimeManager, GameManager, MoneyManager and NightModeManager singletons and compare it with the
 * top bar's text in Game.Screen.
 */
using UnityEngine;
using Xunit;

public class TimeTests
{
	private const string TOPBAR = "/Root/GUI/TopBar";
	private const string QUIT = "/Root/GUI/Quit Popup(Clone)";

	// The City playing, the tutorial skipped; with no incidents on their dates (the game's debug switch), at speed x10.
	private static void PlayingAtTopSpeed()
	{
		Game.ToCity();
		Game.SkipTutorial();
		MonoSingleton<GameManager>.instance.isDebugMode = true;
		// Four clicks reach speed 10; one click gives 2, as the speed test asserts.
		for (int i = 0; i < 4; i++) {
			Game.Run("click " + TOPBAR + "/Button Speed");
		}
	}

	[Fact]
	public void TheClockMovesTheMonthsOnTheTopBarAndEndsTheYear()
	{
		PlayingAtTopSpeed();
		TimeManager time = MonoSingleton<TimeManager>.instance;
		GameManager game = MonoSingleton<GameManager>.instance;
		Assert.Equal(10, time.currentSpeed);

		// At speed 10 three seconds move one month, so index 1 shows februar.
		Game.Run("wait 3");
		Assert.Equal(1, time.currentMonthIndex);
		Assert.Contains(TOPBAR + "/Text Date: februar 2015", Game.Screen());

		// Thirty-three more seconds make 36 in all, twelve months at three seconds each, so the
		// year rolls over to januar 2016.
		Game.Run("wait 33");
		Assert.Equal(1, time.currentYearIndex);
		Assert.Equal(1, time.currentPeriod);
		Assert.Contains(TOPBAR + "/Text Date: januar 2016", Game.Screen());
		// The yearly record holds the starting population followed by the floored population at
		// the year's end.
		Assert.Equal(new[] { game.populationStartAmount, Mathf.FloorToInt(game.population) }, game.yearlyPopulation);
		// the new year's budget: the player took the tutorial, so its budget lesson stops the clock
		Assert.False(game.isPlaying);
		Assert.True(game.isTutorialMode);
	}

	[Fact]
	public void ThePopulationFollowsTheJobsUpAndABurningHouseDown()
	{
		PlayingAtTopSpeed();
		GameManager game = MonoSingleton<GameManager>.instance;
		float start = game.population;

		Game.Run("wait 3");
		float grown = game.population;
		// Population must grow by at least one, yet stay within 30% above what the available jobs
		// support under JOBS_POPULATION_RATIO.
		Assert.InRange(grown, start + 1, game.jobsAvailable / GameManager.JOBS_POPULATION_RATIO * 1.3f);
		// The format uses a literal space between digit groups, so 12345 appears as "12 345".
		Assert.Contains(TOPBAR + "/Text Population: " + string.Format("{0:# ##0}", Mathf.FloorToInt(grown)) + " innbyggere", Game.Screen());

		// a fire in the only house: it holds fewer people, and they leave down to what it holds
		Engine.FindPath("/City/Buildings/Period 1/" + Scenes.START_BUILDING).GetComponent<Building>().StartFire();
		Game.Run("wait 1");
		Assert.True(game.populationMax < grown);
		// People leave, but only down towards the new maximum: the population ends between
		// populationMax and one below what it had grown to.
		Assert.InRange(game.population, game.populationMax, grown - 1);
	}

	[Fact]
	public void WithTheBusinessDistrictTornDownTheJobsAreGoneAndThePeopleLeave()
	{
		PlayingAtTopSpeed();
		GameManager game = MonoSingleton<GameManager>.instance;
		string business = "/City/Buildings/Period 1/Building - 3.3 Business District 1/Collider";
		// The chooser builds a business district on the empty lot, and the built one is then
		// deleted from its panel.
		Game.Run("click /City/Buildings/Period 1/New Building - 3.3 Business District 1/Collider", "wait 1",
			"click /Root/GUI/Choose Building Panel(Clone)/Button Item 1", "wait 1", "click " + business, "wait 1",
			"click /Root/GUI/Building Panel(Clone)/Button Delete", "wait 2");
		float population = game.population;
		Assert.Equal(0, game.jobsMax);

		Game.Run("wait 10");
		Assert.Equal(0, game.jobsAvailable);
		Assert.Equal(0, game.jobsEmployed);
		// With no jobs, at least one person leaves but the city is not emptied.
		Assert.InRange(game.population, 1, population - 1);
	}

	[Fact]
	public void EachMonthTheMoneyTakesItsShareOfAWageChangeJanuaryToo()
	{
		PlayingAtTopSpeed();
		MoneyManager money = MonoSingleton<MoneyManager>.instance;
		float wage = money.avgWage;
		money.SetAvgWage(0.1f, 2, 10);	// after ten months, over two

		// After 33 seconds the clock is at month index 11, and only the first half of the 10% rise
		// has applied: wage × 1.05.
		Game.Run("wait 33");
		Assert.Equal(11, MonoSingleton<TimeManager>.instance.currentMonthIndex);
		Assert.Equal(wage * 1.05f, money.avgWage, 3);
		// Four more seconds cross into January, which must still apply the second half, bringing
		// the wage to wage × 1.1.
		Game.Run("wait 4");
		Assert.Equal(1, MonoSingleton<TimeManager>.instance.currentYearIndex);
		Assert.Equal(wage * 1.1f, money.avgWage, 3);
	}

	[Fact]
	public void SpeedMovesTheDaysFasterPauseFreezesThemAndTheBlockerResumes()
	{
		Game.ToCity();
		Game.SkipTutorial();
		TimeManager time = MonoSingleton<TimeManager>.instance;
		GameManager game = MonoSingleton<GameManager>.instance;
		// The shared material of the first night-mode object shows the day or night tint.
		Material building = MonoSingleton<NightModeManager>.instance.nightmodeObjects[0].GetComponent<Renderer>().sharedMaterial;

		float before = time.currentPercent;
		Game.Run("wait 3");
		float atSpeed1 = time.currentPercent - before;
		Game.Run("click " + TOPBAR + "/Button Speed");
		before = time.currentPercent;
		Game.Run("wait 3");
		Assert.Equal(2, time.currentSpeed);
		// Progress over the same three seconds must double at speed 2, to three decimals.
		Assert.Equal(2 * atSpeed1, time.currentPercent - before, 3);

		Game.Run("click " + TOPBAR + "/Button Pause", "wait 1");
		before = time.currentPercent;
		// The screen text is captured so the test can prove that nothing on it changes while
		// paused.
		string screen = Game.Screen();
		Game.Run("wait 5");
		Assert.False(game.isPlaying);
		Assert.Equal(before, time.currentPercent);
		Assert.Equal(screen, Game.Screen());
		// A red channel below 0.5 is the night tint.
		Assert.True(building.color.r < 0.5f);	// the city by night
		Assert.True(Engine.FindPath(TOPBAR + "/Button Play").activeSelf);

		// Clicking the blocker resumes play, restores the white day tint and hides the blocker.
		Game.Run("click /Root/GUI/Blocker", "wait 1");
		Assert.True(game.isPlaying);
		Assert.True(time.currentPercent > before);
		Assert.Equal(Color.white, building.color);
		Assert.False(Engine.FindPath("/Root/GUI/Blocker").activeSelf);
	}

	[Fact]
	public void EscapeAsksToQuitNoPlaysOnYesQuits()
	{
		Game.ToCity();
		Game.SkipTutorial();
		GameManager game = MonoSingleton<GameManager>.instance;
		// a page closed by its own button leaves no page for Escape to close
		Game.Run("click /Root/GUI/TopBar/Button Help", "wait 2", "click /Root/GUI/Help Page(Clone)/Button Close Red", "wait 2");

		Game.Run("key Escape", "wait 1");
		Assert.False(game.isPlaying);
		Assert.Contains(QUIT + "/Elements/Text Title: Avslutte spillet?", Game.Screen());
		// The red button declines to quit, closes the popup and resumes play.
		Game.Run("click " + QUIT + "/Elements/Button Standard Red", "wait 1");
		Assert.Null(Engine.FindPath(QUIT));
		Assert.True(game.isPlaying);

		// The plain button confirms, which sets Engine.HasQuit.
		Game.Run("key Escape", "wait 1", "click " + QUIT + "/Elements/Button Standard");
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void AClickOnTheFerrySoundsItsHornAndTheMuteButtonSilencesTheCitysMusic()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// The City's music source is found by its clip among the music sources.
		AudioSource city = AudioSourceController.Music.Find(s => s.clip == Resources.Load("Audio/Music/" + GameManager.MUSIC_FILENAME));
		Assert.Equal(1, city.volume);

		Game.Run("click /City/Boats/Period 1/Ferry");
		// The horn is checked among the playing effect sources, not the music sources.
		Assert.Contains(AudioSourceController.Effects, s => s.clip == Resources.Load("Audio/Environment/Boat_horn"));

		Game.Run("click " + TOPBAR + "/Button Music Mute");
		Assert.Equal(0, city.volume);
		Assert.True(Engine.FindPath(TOPBAR + "/Button Music").activeSelf);
	}
}
