/*
 * Builds, upgrades, maintains and tears down buildings through clicks on their Collider children
 * under /City/Buildings/Period 1 and on the panels those clicks open. Each test goes to the City
 * and skips the tutorial, then checks money from MoneyManager together with a Building's fields,
 * sprite name and sign states. BuildSchool, Part and ActiveState are the shared steps: one builds
 * the school and returns it, one finds a named piece under a building, and one reads which state
 * of a sign is showing. Incidents are started directly through IncidentManager, and waits give the
 * game time to react before each check.
 */
using UnityEngine;
using Xunit;

public class BuildingTests
{
	private const string PERIOD_1 = "/City/Buildings/Period 1/";
	private const string START_BUILDING = Scenes.START_BUILDING;
	/// <summary>
	/// A plot is named "New " plus the name its building takes once built, as the school's two
	/// paths show and as the start house's plot does later.
	/// </summary>
	private const string SCHOOL_PLOT = PERIOD_1 + "New Building - 1.1 School";
	private const string SCHOOL = PERIOD_1 + "Building - 1.1 School";
	private const string CHOOSE_PANEL = "/Root/GUI/Choose Building Panel(Clone)";
	private const string PANEL = "/Root/GUI/Building Panel(Clone)";

	private static float Money { get { return MonoSingleton<MoneyManager>.instance.money; } }

	// To the City, tutorial skipped, then a click on the school's plot and its one type
	private static Building BuildSchool()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// Clicks the plot's collider, waits for the choose panel, and takes its first item.
		Game.Run("click " + SCHOOL_PLOT + "/Collider", "wait 2", "click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		return Engine.FindPath(SCHOOL).GetComponent<Building>();
	}

	private static GameObject Part(Building building, string path)
	{
		// The part's path is the building's own path plus path; it is null when nothing is there,
		// which tests use to show that a part has gone.
		return Engine.FindPath(Engine.PathOf(building.gameObject) + "/" + path);
	}

	private static string ActiveState(Building building, string sign)
	{
		// The sign is the building's Signs child named with (Clone); its child states are tried in
		// order and the first active one's name is returned, or null if none is active.
		foreach (Transform state in building.transform.Find("Signs/" + sign + "(Clone)")) {
			if (state.gameObject.activeSelf) {
				return state.name;
			}
		}
		return null;
	}

	[Fact]
	public void APlotsClickOffersItsTypesWithPricesAndPickingOneBuildsIt()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click " + SCHOOL_PLOT + "/Collider", "wait 2");
		Assert.Contains(CHOOSE_PANEL + "/Button Item 1/Text Type: Skole", Game.Screen());
		Assert.Contains(CHOOSE_PANEL + "/Button Item 1/Text Price: - $ 10 000", Game.Screen());

		float money = Money;
		Game.Run("click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		Building school = Engine.FindPath(SCHOOL).GetComponent<Building>();
		Assert.Equal(BUILDING_TYPE.SCHOOL, school.buildingType);
		Assert.Equal(money - 10000, Money);
		Assert.True(MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.SCHOOL));
		Assert.False(Engine.FindPath(SCHOOL_PLOT).activeSelf);

		// with the school and the business built (the tutorial's two), the next plots come
		NewBuilding next = Engine.FindPath(PERIOD_1 + "New Building - 1.2 Service 1").GetComponent<NewBuilding>();
		Assert.False(next.gameObject.activeSelf);
		// The business district is the tutorial's second building; only once both are built does
		// the service plot show, and its neighbours then list the school.
		Game.Run("click " + PERIOD_1 + "New Building - 3.3 Business District 1/Collider", "wait 2", "click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		Assert.True(next.gameObject.activeSelf);
		Assert.Contains(school.gameObject, next.neighbours);
	}

	[Fact]
	public void AnUnaffordableBuildingIsRefusedAndThePanelBuildsItOnceThereIsMoney()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// Spending all the money leaves 0, so the click on the 10 000 school is refused and
		// nothing changes.
		MonoSingleton<MoneyManager>.instance.Spend(Money);
		Game.Run("click " + SCHOOL_PLOT + "/Collider", "wait 2", "click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		Assert.Equal(0, Money);
		Assert.True(Engine.FindPath(SCHOOL_PLOT).activeSelf);
		Assert.Null(Engine.FindPath(SCHOOL));

		MonoSingleton<MoneyManager>.instance.Earn(10000);
		// Earning exactly the price and clicking the panel, which is still open, builds the school
		// and brings money back to 0.
		Game.Run("click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		Assert.Equal(0, Money);
		Assert.NotNull(Engine.FindPath(SCHOOL));
	}

	[Fact]
	public void TheStartHouseIsTornDownForItsPriceAndItsPlotComesBack()
	{
		Game.ToCity();
		Game.SkipTutorial();
		float money = Money;
		// Button Delete pays 6 000 back and removes the house; its plot, "New " + START_BUILDING,
		// then offers housing.
		Game.Run("click " + PERIOD_1 + START_BUILDING + "/Collider", "wait 2", "click " + PANEL + "/Button Delete", "wait 3");
		Assert.Null(Engine.FindPath(PERIOD_1 + START_BUILDING));
		Assert.Equal(money + 6000, Money);
		Game.Run("click " + PERIOD_1 + "New " + START_BUILDING + "/Collider", "wait 2");
		Assert.Contains(CHOOSE_PANEL + "/Button Item 1/Text Type: Boliger", Game.Screen());
	}

	[Fact]
	public void AHospitalCoversThePeopleWhoCountOnIt()
	{
		Building school = BuildSchool();
		Game.Run("click " + PERIOD_1 + "New Building - 3.3 Business District 1/Collider", "wait 2", "click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		BuildingEngine engine = MonoSingleton<BuildingConfig>.instance.hospitalEngine;
		Personality doctor = PeopleManager.instance.GetPersonalityByID("DOCTOR");
		PeopleManager.instance.CalculateHappiness(true);	// the plot's release made the hospital, police and NAV wanted
		float before = doctor.happinessPerc;
		// Below zero before the hospital is built; one built hospital brings coverPerc to exactly
		// 1.
		Assert.True(engine.coverPerc < 0);

		Game.Run("click " + PERIOD_1 + "New Building - 1.2 Service 1/Collider", "wait 2", "click " + CHOOSE_PANEL + "/Button Item 1", "wait 2");
		Building hospital = Engine.FindPath(PERIOD_1 + "Building - 1.2 Service 1").GetComponent<Building>();
		Assert.Equal(BUILDING_TYPE.HOSPITAL, hospital.buildingType);
		Assert.Equal(1, engine.coverPerc);
		Assert.Equal("GOOD", ActiveState(hospital, "Coverage Sign"));
		Assert.True(doctor.happinessPerc > before, before + " -> " + doctor.happinessPerc);
	}

	[Fact]
	public void TheBuildingPanelUpgradesAndMaintainsForItsPricesAndRefusesAnUnaffordableUpgrade()
	{
		Building school = BuildSchool();
		Game.Run("click " + SCHOOL + "/Collider", "wait 2");
		Assert.Contains(PANEL + "/Button Upgrade/Text Price: - $ 100 000", Game.Screen());
		float money = Money;
		// The long wait lets the upgrade finish before the level and money are read.
		Game.Run("click " + PANEL + "/Button Upgrade", "wait 10");
		Assert.Equal(2, school.currentLevel);
		Assert.Equal(money - 100000, Money);
		// by day the new level's window lights stay off
		Assert.True(GameManager.instance.isPlaying);
		Assert.False(Part(school, "SCHOOL Lights(Clone)/Level 2").activeSelf);

		money = Money;
		// Maintenance raises deterioratePercent, so the value falls with wear and rises with
		// repair.
		float worn = school.deterioratePercent;
		Game.Run("click " + PANEL + "/Button Maintenance", "wait 1");
		Assert.True(school.deterioratePercent > worn);
		Assert.True(Money < money);

		money = Money;
		// The next level costs 300 000, and with money unchanged and the level still 2, that
		// upgrade has been refused.
		Assert.Contains(PANEL + "/Button Upgrade/Text Price: - $ 300 000", Game.Screen());
		Game.Run("click " + PANEL + "/Button Upgrade", "wait 2");
		Assert.Equal(2, school.currentLevel);
		Assert.Equal(money, Money);
	}

	[Fact]
	public void WearTurnsTheBuildingNormalThenRundownWithItsSpriteAndCoverage()
	{
		Building school = BuildSchool();
		tk2dSprite sprite = school.GetComponent<tk2dSprite>();
		Assert.Equal("school_level_1_shiny", sprite.CurrentSprite.name);
		Assert.Equal("GOOD", ActiveState(school, "Coverage Sign"));

		// a level 1 building wears a percent in 5 seconds: from just above each state's floor, 15 seconds take it below
		school.SetDeterioratePercent(5, MonoSingleton<BuildingConfig>.instance.stateMinPercShiny + 2);
		// From floor + 2, fifteen seconds take 3 off and end at floor - 1, inside the next state.
		Game.Run("wait 15");
		Assert.Equal("school_level_1_normal", sprite.CurrentSprite.name);
		Assert.Equal("NEUTRAL", ActiveState(school, "Coverage Sign"));

		school.SetDeterioratePercent(5, MonoSingleton<BuildingConfig>.instance.stateMinPercRundown + 2);
		Game.Run("wait 15");
		Assert.Equal("school_level_1_rundown", sprite.CurrentSprite.name);
		Assert.Equal("BAD", ActiveState(school, "Coverage Sign"));
	}

	[Fact]
	public void ABuildingsIncidentShowsItsSignAndTheClickOpensIt()
	{
		Building school = BuildSchool();
		MonoSingleton<IncidentManager>.instance.TriggerIncident("COLD_SCHOOL");
		Game.Run("wait 1");
		Assert.True(school.hasActiveIncident);
		Assert.Equal("NEUTRAL", ActiveState(school, "Incident Sign"));

		Game.Run("click " + SCHOOL + "/Collider", "wait 2");
		// The click on the building opens its incident, which clears hasActiveIncident and puts
		// the incident's text on screen.
		Assert.False(school.hasActiveIncident);
		Assert.Contains("Kald skole", Game.Screen());
	}

	[Fact]
	public void AFireStartedThroughItsIncidentSpreadsToTheNeighbourAndAClickPutsItOut()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click " + PERIOD_1 + "New Building - 3.3 Business District 1/Collider", "wait 2", "click " + CHOOSE_PANEL + "/Button Item 1", "wait 1");
		Building business = Engine.FindPath(PERIOD_1 + "Building - 3.3 Business District 1").GetComponent<Building>();
		Building house = Engine.FindPath(PERIOD_1 + START_BUILDING).GetComponent<Building>();

		MonoSingleton<IncidentManager>.instance.TriggerIncident("FIRE_SOMEWHERE");
		Game.Run("wait 1");
		// The business district is the building that caught fire, with a fire object under its
		// level 1 part.
		Assert.True(business.CheckForFireCrime());
		Assert.NotNull(Part(business, "BUSINESS Fire(Clone)/Level 1/Fire 1/Fire(Clone)"));

		// burning wears it down to nothing (at x5, 5 % a second), when the fire spreads to its neighbour for sure
		Game.Run("wait 2", "click /Root/GUI/Info Popup(Clone)/Button Standard", "click /Root/GUI/TopBar/Button Speed",
			"click /Root/GUI/TopBar/Button Speed", "click /Root/GUI/TopBar/Button Speed", "wait 7");
		// By now the Info popup has been closed and three speed clicks made, and after the 7
		// second wait the start house burns too.
		Assert.True(house.CheckForFireCrime());

		// One click on each burning building, then a wait long enough for both fires to end and
		// the fire object to go.
		Game.Run("click " + PERIOD_1 + START_BUILDING + "/Collider", "click " + PERIOD_1 + "Building - 3.3 Business District 1/Collider", "wait 6");
		Assert.False(house.CheckForFireCrime());
		Assert.False(business.CheckForFireCrime());
		Assert.Null(Part(business, "BUSINESS Fire(Clone)"));
	}

	[Fact]
	public void CrimeBringsTheSirenUntilAClickSendsThePolice()
	{
		Building school = BuildSchool();
		MonoSingleton<IncidentManager>.instance.TriggerIncident("CRIME_SOMEWHERE");
		Game.Run("wait 2", "click /Root/GUI/Info Popup(Clone)/Button Standard", "wait 1");
		Assert.True(school.CheckForFireCrime());
		Assert.NotNull(Part(school, "Police Siren(Clone)"));

		// A click on the school sends the police, and the siren object is removed.
		Game.Run("click " + SCHOOL + "/Collider", "wait 1");
		Assert.False(school.CheckForFireCrime());
		Assert.Null(Part(school, "Police Siren(Clone)"));
	}
}
