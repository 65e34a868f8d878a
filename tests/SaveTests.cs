/*
 * Plays a city to a moment the game saves, restarts the game with Game.Restart, and compares the
 * resumed city with values read just before the restart. The save is made by the game as an
 * incident popup closes, so the tests reach a popup first. The first test also waits until that
 * popup is destroyed before taking its snapshot. The last test stops earlier, in the Intro scene,
 * and checks that the choices made on the choose page survive a restart.
 */
using UnityEngine;
using Xunit;

public class SaveTests
{
	private const string SCHOOL = "/City/Buildings/Period 1/Building - 1.1 School";
	private const string BUDGET = "/Root/GUI/Budget Page(Clone)";

	// The lines of the top bar and the building panel that a resumed city must show as they were.
	private static string Shown()
	{
		string shown = "";
		// Keeps only the top bar lines and the building panel's text lines, each ending in a
		// newline, so the two dumps can be compared as one string.
		foreach (string line in Scenes.Screen()) {
			if (line.Contains("/TopBar/") || line.Contains("/Building Panel(Clone)/Text")) {
				shown += line + "\n";
			}
		}
		return shown;
	}

	[Fact]
	public void TheCitySavedAsAPopupClosesIsResumedOnTheNextStart()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click /City/Buildings/Period 1/New Building - 1.1 School/Collider", "wait 1",
			"click /Root/GUI/Choose Building Panel(Clone)/Button Item 1", "wait 2",
			"click " + SCHOOL + "/Collider", "wait 1", "click /Root/GUI/Building Panel(Clone)/Button Upgrade", "wait 2");
		// Opens the budget page as a won election would; the Plus step on its first percentage is
		// the change that the incomeTax check later finds.
		BudgetTests.OpenAsAWonElection();
		Game.Run("click " + BUDGET + "/Spreadsheet/Panel Adjust Percentage 1/Button Plus", "click " + BUDGET + "/Button Close Red", "wait 2");

		// at top speed until the first incident; the player answers it, and its popup saves the city as it closes
		for (int i = 0; i < 4; i++) {
			Game.Run("click /Root/GUI/TopBar/Button Speed");
		}
		Popup popup = null;
		// Waits up to 60 game seconds for a popup of any type to exist.
		for (int i = 0; i < 60 && (popup = (Popup)Object.FindObjectOfType(typeof(Popup))) == null; i++) {
			Game.Run("wait 1");
		}
		string path = Engine.PathOf(popup.gameObject);
		Game.Run("wait 2");	// a popup may open a moment after it is made
		// An ultimatum needs an option before it can be confirmed; a news popup closes with its
		// Close Button, and every other popup with Button Standard.
		if (popup is UltimatumPopup) {
			Game.Run("click " + path + "/Options/Option 1", "wait 1");
		}
		Game.Run("click " + path + (popup is NewsPopup ? "/Close Button" : "/Button Standard"));
		// Unity's overloaded == makes a destroyed object equal null, so the loop runs frames, at
		// most 30, until the popup is gone.
		for (int i = 0; i < 30 && popup != null; i++) {
			Engine.Frame();
		}
		Assert.True(popup == null);
		float date = MonoSingleton<TimeManager>.instance.currentPercent;
		float money = MonoSingleton<MoneyManager>.instance.money;
		float population = MonoSingleton<GameManager>.instance.population;
		Building school = Engine.FindPath(SCHOOL).GetComponent<Building>();
		float wear = school.deterioratePercent;
		// The school may be burning or burgled when saved; that state must be the same after the
		// restart.
		bool isBurningOrCriming = school.CheckForFireCrime();
		string topBar = Shown();

		Game.Restart();
		Game.Run("wait 5");
		school = Engine.FindPath(SCHOOL).GetComponent<Building>();
		Assert.Equal(isBurningOrCriming, school.CheckForFireCrime());
		// resumed at night, paused: its level's window lights are on
		Assert.False(MonoSingleton<GameManager>.instance.isPlaying);
		Assert.True(Engine.FindPath(SCHOOL + "/SCHOOL Lights(Clone)/Level 2").activeSelf);
		if (isBurningOrCriming) {
			// The first click deals with the fire or crime, and the second opens the building
			// panel.
			Game.Run("click " + SCHOOL + "/Collider");	// the player puts it out first
		}
		// Opening the panel adds its Level and Type lines to what Shown returns.
		Game.Run("click " + SCHOOL + "/Collider", "wait 1");
		Assert.Equal("City", Application.loadedLevelName);
		Assert.Equal(date, MonoSingleton<TimeManager>.instance.currentPercent);
		Assert.Equal(money, MonoSingleton<MoneyManager>.instance.money);
		Assert.Equal(31, MonoSingleton<MoneyManager>.instance.incomeTax);
		Assert.Equal(population, MonoSingleton<GameManager>.instance.population);
		Assert.Equal(BUILDING_TYPE.SCHOOL, school.buildingType);
		Assert.Equal(2, school.currentLevel);
		Assert.Equal(wear, school.deterioratePercent);
		Assert.False(Engine.FindPath("/City/Buildings/Period 1/New Building - 1.1 School").activeSelf);
		// The top bar as before, plus the panel's two lines for a level-2 school.
		Assert.Equal(topBar + "/Root/GUI/Building Panel(Clone)/Text Level: Nivå 2\n/Root/GUI/Building Panel(Clone)/Text Type: Skole\n", Shown());
	}

	// Wages raised over the months and a burglary going on are there in the resumed city, and a click sends the police.
	[Fact]
	public void ACityResumedDuringABurglaryKeepsItsWagesAndItsSiren()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click /City/Buildings/Period 1/New Building - 1.1 School/Collider", "wait 1",
			"click /Root/GUI/Choose Building Panel(Clone)/Button Item 1", "wait 2");
		MonoSingleton<MoneyManager>.instance.SetAvgWage(0.1f, 2);	// as an incident raises the wages
		// 31 game seconds at normal speed let the raised wage take effect.
		Game.Run("wait 31");
		float wage = MonoSingleton<MoneyManager>.instance.avgWage;
		Assert.True(wage > 240f);

		// the burglary's popup saves the city as it closes
		MonoSingleton<IncidentManager>.instance.TriggerIncident("CRIME_SOMEWHERE");
		Game.Run("wait 2", "click /Root/GUI/Info Popup(Clone)/Button Standard", "wait 1");
		Assert.True(Engine.FindPath(SCHOOL).GetComponent<Building>().CheckForFireCrime());

		Game.Restart();
		Game.Run("wait 5");
		Building school = Engine.FindPath(SCHOOL).GetComponent<Building>();
		Assert.Equal(wage, MonoSingleton<MoneyManager>.instance.avgWage);
		Assert.True(school.CheckForFireCrime());
		// The siren is rebuilt on resume as a child of the school.
		Assert.NotNull(Engine.FindPath(SCHOOL + "/Police Siren(Clone)"));
		Game.Run("click " + SCHOOL + "/Collider", "wait 1");
		Assert.False(school.CheckForFireCrime());
		Assert.Null(Engine.FindPath(SCHOOL + "/Police Siren(Clone)"));
		// Once the crime is cleared, the school's wear rate is no longer the fire rate.
		Assert.NotEqual(MonoSingleton<BuildingConfig>.instance.deteriorateFire, school.deteriorater.rate);
	}

	[Fact]
	public void APlayerWhoLeftDuringTheIntroComesBackToItWithTheChoicesOfTheChoosePage()
	{
		Game.Start();
		// The choose page's choices: gender, name, colour and language; Button Next then leads
		// into the Intro scene.
		Game.Run("wait 3", "click /Root/GUI/Choose Page/Person Male", "wait 2", "type /Root/GUI/Choose Page/Input Ola", "wait 2",
			"click /Root/GUI/Choose Page/Color Picker/You/Colour 5", "wait 1", "click /Root/GUI/Choose Page/Button Next", "wait 2",
			"click /Root/GUI/Choose Page/Edit Language/Button Lang Nyno", "click /Root/GUI/Choose Page/Button Next", "wait 4");
		Assert.Equal("Intro", Application.loadedLevelName);
		Color colour = MonoSingleton<SettingsManager>.instance.playerLightColour;

		// The restart must return to the Intro with every choice kept.
		Game.Restart();
		Game.Run("wait 4");
		SettingsManager settings = MonoSingleton<SettingsManager>.instance;
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.Equal("Ola", settings.chosenName);
		Assert.Equal(GENDER.MALE, settings.chosenGender);
		Assert.Equal(SettingsManager.Language.nyno, settings.language);
		Assert.Equal(colour, settings.playerLightColour);
	}
}
