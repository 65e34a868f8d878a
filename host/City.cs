/*
 * Builds the City scene in code. BuildCity first lays out the building periods and plots, then
 * adds the manager components, points them at the objects they drive and fills in their fields. It
 * then builds the GUI and passes the managers and GUI to each City* part in a fixed order. The
 * parts rely on that order: they look up the TutorialManager child, the top bar and the advisor
 * popups, which must already exist. The scene's scripts find what they need by name or path, so
 * Child, Button and Sprite lay out each object under the exact names those scripts expect.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

// The City scene: the managers with their inspector values, the city's buildings and plots, and the GUI.
public static partial class Scenes
{
	/// <summary>
	/// The start house is made from this name, and its plot gets the same name with "New " in
	/// front.
	/// </summary>
	public const string START_BUILDING = "Building - 3.2 House District 1";

	// The plots of each period: name (after "New "), the building types it allows.
	private static readonly Dictionary<string, BUILDING_TYPE[]>[] PLOTS = {
		new Dictionary<string, BUILDING_TYPE[]> {
			{ "Building - 3.3 Business District 1", new[] { BUILDING_TYPE.BUSINESS } },
			{ "Building - 1.1 School", new[] { BUILDING_TYPE.SCHOOL } },
			{ "Building - 1.2 Service 1", new[] { BUILDING_TYPE.HOSPITAL, BUILDING_TYPE.FIRE_POLICE, BUILDING_TYPE.NAV, BUILDING_TYPE.HOUSE_RECTANGLE } },
			{ "Building - 2.1 Culture 1", new[] { BUILDING_TYPE.CULTURE_STADIUM, BUILDING_TYPE.CULTURE_THEATRE, BUILDING_TYPE.HOUSE_SQUARE } }
		},
		new Dictionary<string, BUILDING_TYPE[]> {
			{ "Building - 4.1 Service 2", new[] { BUILDING_TYPE.RECYCLE, BUILDING_TYPE.HOSPITAL, BUILDING_TYPE.FIRE_POLICE, BUILDING_TYPE.NAV } },
			{ "Building - 4.2 House District 2", new[] { BUILDING_TYPE.HOUSE_SQUARE, BUILDING_TYPE.HOUSE_RECTANGLE } }
		},
		new Dictionary<string, BUILDING_TYPE[]> {
			{ "Building - 5.1 Business District 2", new[] { BUILDING_TYPE.BUSINESS, BUILDING_TYPE.HOUSE_RECTANGLE } },
			{ "Building - 5.2 Culture 2", new[] { BUILDING_TYPE.CULTURE_STADIUM, BUILDING_TYPE.CULTURE_THEATRE, BUILDING_TYPE.RECYCLE } }
		}
	};

	/// <summary>
	/// The buildings come before the managers so that BuildingManager's release order can be filled
	/// from the plots that already exist.
	/// </summary>
	private static void BuildCity()
	{
		GameObject city = new GameObject("City");
		new GameObject("Main Camera").AddComponent<Camera>();
		GameObject buildings = BuildBuildings(city.transform);

		GameObject managers = new GameObject("Managers");
		foreach (System.Type type in new[] { typeof(GameManager), typeof(TimeManager), typeof(MoneyManager), typeof(HappinessManager),
			typeof(PeopleManager), typeof(IncidentManager), typeof(BuildingConfig), typeof(NightModeManager), typeof(DepthManager),
			typeof(InputManager) }) {
			managers.AddComponent(type);
		}
		UICamera.genericEventHandler = managers;	// InputManager hears the clicks on the world
		Child(managers.transform, "TutorialManager").AddComponent<TutorialManager>();	// its own object: Destroy() takes it away
		managers.GetComponent<NightModeManager>().nightmodeObjects = new GameObject[1];
		BuildingManager buildingManager = managers.AddComponent<BuildingManager>();
		buildingManager.buildingObject = buildings;
		// The prefix matches the "Period 1" to "Period 3" children that BuildBuildings and Periods
		// create.
		buildingManager.namePrefix = "Period ";
		foreach (Transform period in buildings.transform) {
			foreach (Transform plot in period) {
				NewBuilding newBuilding = plot.GetComponent<NewBuilding>();
				// The start house has no NewBuilding, and the start plot is not available, so the
				// release order gets only the plots from PLOTS, in the order the periods and their
				// children are enumerated.
				if (newBuilding != null && newBuilding.isAvailable) {
					buildingManager.plotsReleaseOrder.Add(newBuilding);
				}
			}
		}
		// Each list repeats the one before and adds one type: a school, then a hospital, then fire
		// and police.
		buildingManager.requiredBuildingsLevel1 = new[] { BUILDING_TYPE.SCHOOL };
		buildingManager.requiredBuildingsLevel2 = new[] { BUILDING_TYPE.SCHOOL, BUILDING_TYPE.HOSPITAL };
		buildingManager.requiredBuildingsLevel3 = new[] { BUILDING_TYPE.SCHOOL, BUILDING_TYPE.HOSPITAL, BUILDING_TYPE.FIRE_POLICE };
		RoadManager roads = managers.AddComponent<RoadManager>();
		// The periods hang under "Roads/1x", but roadObject is set to its parent "Roads", one
		// level higher.
		roads.roadObject = Periods(city.transform, "Roads/1x").transform.parent.gameObject;
		roads.hideNamePrefix = "Hide Road ";
		managers.AddComponent<NatureManager>().natureObject = Periods(city.transform, "Nature");
		managers.AddComponent<VehicleManager>().vehicleObject = Periods(city.transform, "Vehicles");
		managers.AddComponent<BoatManager>().boatObject = Periods(city.transform, "Boats");
		managers.GetComponent<RoadManager>().namePrefix = managers.GetComponent<NatureManager>().namePrefix = "Period ";
		managers.GetComponent<VehicleManager>().namePrefix = managers.GetComponent<BoatManager>().namePrefix = "Period ";
		// The ferry goes under the first period of the Boats object made just above.
		Ferry(city.transform);

		// The GUI is built before the parts because CityBudget adds to "TopBar/Money" and
		// CityPeople colours the advisor popups made here.
		Transform gui = BuildCityGui(managers);
		CityIncidents(managers, gui);
		CityTime(managers, gui);
		CityBuildings(managers, gui);
		CityPeople(managers, gui);
		CityBudget(managers, gui);
		CityElections(managers, gui);
		CityPages(managers, gui);
		CitySave(managers, gui);
	}

	// What each part of the game adds to the City scene and its prefabs (in the files beside this one).
	static partial void CityIncidents(GameObject managers, Transform gui);
	/// <summary>
	/// C# drops a partial method that has no implementing part, together with every call to it.
	/// </summary>
	static partial void CityTime(GameObject managers, Transform gui);
	static partial void CityBuildings(GameObject managers, Transform gui);
	static partial void CityPeople(GameObject managers, Transform gui);
	static partial void CityBudget(GameObject managers, Transform gui);
	static partial void CityElections(GameObject managers, Transform gui);
	static partial void CityPages(GameObject managers, Transform gui);
	static partial void CitySave(GameObject managers, Transform gui);

	// Each period's buildings and plots under one object, as BuildingManager finds them: described whole, since
	// the scripts tell plots from buildings by their components and look for plots by name.
	private static GameObject BuildBuildings(Transform city)
	{
		// The Building prefab shares BuildingParts with the start house, so a house built later
		// has the same parts as the one the city starts with.
		GameObject buildings = Child(city, "Buildings");
		Prefab("Prefabs/Building", typeof(Building), BuildingParts);
		Building start = Child(buildings.transform, "Period 1/" + START_BUILDING).AddComponent<Building>();
		start.buildingType = BUILDING_TYPE.HOUSE_SQUARE;
		BuildingParts(start.gameObject);
		// the start house stands on a plot that is never released: tearing the house down frees it
		start.newBuilding = Plot(start.transform.parent, START_BUILDING, new[] { BUILDING_TYPE.HOUSE_SQUARE, BUILDING_TYPE.HOUSE_RECTANGLE });
		// Because the plot is unavailable, it is skipped when BuildCity fills plotsReleaseOrder.
		start.newBuilding.isAvailable = false;
		// The plot starts inactive under the standing house.
		start.newBuilding.gameObject.SetActive(false);
		// PLOTS index 0 fills "Period 1", so the first period's plots sit beside the start house.
		for (int period = 0; period < PLOTS.Length; period++) {
			GameObject periodObject = Child(buildings.transform, "Period " + (period + 1));
			foreach (KeyValuePair<string, BUILDING_TYPE[]> plot in PLOTS[period]) {
				Plot(periodObject.transform, plot.Key, plot.Value);
			}
			Engine.Complete(periodObject);
		}
		// neighbours, where fire and crime spread: the plots and buildings of the same block ("Building - 3.2": 3) and the next ones
		List<GameObject> all = new List<GameObject> { start.gameObject };
		// Every NewBuilding under Buildings is added, together with the start house.
		foreach (NewBuilding plot in buildings.GetComponentsInChildren<NewBuilding>()) {
			all.Add(plot.gameObject);
		}
		foreach (GameObject a in all) {
			foreach (GameObject b in all) {
				// The character two places after the '-' is the block digit. In "Building - 3.2
				// House District 1" it is '3', and in "New Building - 4.1 Service 2" it is '4'.
				// Since |'3' - '4'| = 1, they are neighbours, while blocks 1 and 3 differ by 2 and
				// are not. Both loops run over every object, so each pair is added in both
				// directions.
				if (a != b && Mathf.Abs(a.name[a.name.IndexOf('-') + 2] - b.name[b.name.IndexOf('-') + 2]) <= 1) {
					(a == start.gameObject ? start.neighbours : a.GetComponent<NewBuilding>().neighbours).Add(b);
				}
			}
		}
		// This assigns the list itself, not a copy, so the start plot and the start house share
		// one neighbour list.
		start.newBuilding.neighbours = start.neighbours;
		Engine.Complete(buildings);
		return buildings;
	}

	// A plot for the building name, as the scene holds it: "New " and the name
	private static NewBuilding Plot(Transform period, string name, BUILDING_TYPE[] types)
	{
		// Scripts look plots up by this name, so the prefix must stay exactly "New ".
		GameObject go = Child(period, "New " + name);
		NewBuilding newBuilding = go.AddComponent<NewBuilding>();
		// These are the building types this plot accepts.
		newBuilding.buildings = types;
		go.AddComponent<NewBuildingTints>();
		Child(go.transform, "Highlight");
		// The plot's collider sends BuildingClick to the plot object itself.
		Button(go.transform, "Collider", go, "BuildingClick");
		Engine.Complete(go);
		return newBuilding;
	}

	// A building as the prefab makes it: its wear and tints (required by Building), sprite, collider and signs.
	private static void BuildingParts(GameObject go)
	{
		go.GetComponent<Deteriorater>().rate = 5;	// BuildingConfig's level 1 rate, kept by a new building until it is upgraded
		go.AddComponent<tk2dSprite>();
		// A building sends the same BuildingClick message as a plot, but to its own object.
		Button(go.transform, "Collider", go, "BuildingClick");
		BuildingSigns signs = Child(go.transform, "Signs").AddComponent<BuildingSigns>();
		// Each sign prefab gets one child for each name in its state enum, through SignStates.
		signs.coveragePrefab = Prefab("Prefabs/Signs/Coverage Sign", typeof(CoverageSign), sign => SignStates(sign, typeof(CoverageSign.COVERAGE_STATES)));
		signs.incidentPrefab = Prefab("Prefabs/Signs/Incident Sign", typeof(IncidentSign), sign => SignStates(sign, typeof(INCIDENT_MARKER_STATES)));
		Engine.Complete(go);
	}

	// A boat whose state machine sounds its horn when it is clicked.
	private static void Ferry(Transform city)
	{
		GameObject ferry = Child(city, "Boats/Period 1/Ferry");
		ferry.AddComponent<BoxCollider>();
		FsmStateAction horn = new PlaySoundEffect { song = new FsmString { Value = "Environment/Boat_horn" } };
		// The state machine has no way back to Idle. Horn leads to itself on CLICKED, so each
		// click after the first enters Horn again.
		ferry.AddComponent<PlayMakerFSM>().Fsm = new Fsm { StartState = "Idle", States = new[] {
			new FsmState { Name = "Idle", Transitions = { { "CLICKED", "Horn" } } },
			new FsmState { Name = "Horn", Actions = new[] { horn }, Transitions = { { "CLICKED", "Horn" } } }
		} };
	}

	/// <summary>
	/// Makes the named object with three period children, matching the three entries of PLOTS and
	/// the "Period " prefix. It returns the named object, not a period.
	/// </summary>
	private static GameObject Periods(Transform city, string name)
	{
		GameObject go = Child(city, name);
		for (int period = 1; period <= 3; period++) {
			Child(go.transform, "Period " + period);
		}
		return go;
	}

	/// <summary>
	/// Each top bar button sends its message to TopBar. The text objects get their text mesh before
	/// the script that writes the date or population is added to them.
	/// </summary>
	private static Transform BuildCityGui(GameObject managers)
	{
		Transform gui = Gui();
		Child(gui, "Blocker/Icon");

		GameObject topbar = Child(gui, "TopBar");
		topbar.AddComponent<TopBar>();
		Button(topbar.transform, "Button Pause", topbar, "PauseClicked");
		Button(topbar.transform, "Button Play", topbar, "PlayClicked");
		Button(topbar.transform, "Button Music", topbar, "MusicClicked");
		Button(topbar.transform, "Button Music Mute", topbar, "MusicMuteClicked");
		Button(topbar.transform, "Button Help", topbar, "HelpClicked");
		Button(topbar.transform, "Button Settings", topbar, "SettingsClicked");
		Button(topbar.transform, "Button Speed", topbar, "SpeedClicked");
		Child(topbar.transform, "Text Settings Speed").AddComponent<tk2dTextMesh>();
		Child(topbar.transform, "Text Date").AddComponent<tk2dTextMesh>();
		topbar.transform.Find("Text Date").gameObject.AddComponent<DateYearText>();
		Child(topbar.transform, "Text Population").AddComponent<tk2dTextMesh>();
		topbar.transform.Find("Text Population").gameObject.AddComponent<TopBarPopulation>();
		GameObject money = Child(topbar.transform, "Money");
		Child(money.transform, "Text").AddComponent<tk2dTextMesh>();
		// CityBudget later puts the raining money particles under this Money object.
		managers.GetComponent<MoneyManager>().moneyGUI = money.AddComponent<TopBarMoney>();

		Child(gui, "BottomBar").AddComponent<BottomBar>();
		// CityPeople finds these two popups by these names to colour their backgrounds.
		Advisor(gui, "Budget Advisor Popup", ADVISOR_TYPE.BUDGET);
		Advisor(gui, "Popularity Advisor Popup", ADVISOR_TYPE.POPULARITY);
		return gui;
	}

	/// <summary>
	/// The face collection holds one sprite definition per expression in
	/// Character.FACIAL_EXPRESSIONS, each named "Advisor-Faces-" plus the expression.
	/// </summary>
	private static void Advisor(Transform gui, string name, ADVISOR_TYPE type)
	{
		GameObject go = Child(gui, name);
		AdvisorPopup advisor = go.AddComponent<AdvisorPopup>();
		advisor.type = type;
		advisor.faceCollection = go.AddComponent<tk2dSpriteCollectionData>();
		List<tk2dSpriteDefinition> faces = new List<tk2dSpriteDefinition>();
		foreach (string face in Character.FACIAL_EXPRESSIONS) {
			faces.Add(new tk2dSpriteDefinition { name = "Advisor-Faces-" + face });
		}
		advisor.faceCollection.spriteDefinitions = faces.ToArray();
		Sprite(go.transform, "Icon/Character Face", "Advisor-Faces-Neutral");
		// Clicking the icon sends IconClick to the popup, and the grey button under Info sends
		// CloseClick.
		Button(go.transform, "Icon", go, "IconClick");
		Button(go.transform, "Info/Button Close Grey", go, "CloseClick");
	}
}
