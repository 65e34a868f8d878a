using System;
using UnityEngine;

// The buildings' part of the City: BuildingConfig's prices and the services' coverage, the two building panels' buttons as
// their prefabs wire them, and the prefabs a building instantiates: its lights, pipe smoke and fire.
public static partial class Scenes
{
	static partial void CityBuildings(GameObject managers, Transform gui)
	{
		BuildingConfig config = managers.GetComponent<BuildingConfig>();
		// prices fit for the start money (MoneyManager.startAmount): upgrades and downgrades in the proportions of the defaults,
		// maintenance low enough for the budget's happiness, which counts it 24 times a building
		config.maintenanceCostLevel1 = config.maintenanceCostLevel2 = config.maintenanceCostLevel3 = 5000;
		config.upgradeCostLevel2 = 100000;
		config.upgradeCostLevel3 = 300000;
		config.downgradeEarnLevel1 = 40000;
		config.downgradeEarnLevel2 = 100000;
		// the services' coverage (the business and house engines count jobs and homes instead)
		foreach (BuildingEngine engine in new BuildingEngine[] { config.schoolEngine, config.hospitalEngine, config.policeEngine, config.navEngine,
			config.recycleEngine, config.stadiumEngine, config.theatreEngine }) {
			engine.targetPopulationForBuild = 4000;
			engine.targetPopulationForLevel1 = 8000;
			engine.targetPopulationForLevel2 = 16000;
			engine.targetPopulationForLevel3 = 32000;
		}

		Prefab("Prefabs/Choose Building Panel", typeof(ChooseBuildingPanel), panel => {
			Text(panel.transform, "Title", "building.choose.title");
			for (int i = 1; i <= ChooseBuildingPanel.MAX_NUM_BTNS; i++) {
				Button(panel.transform, "Button Item " + i, panel, "ItemClick");
			}
			Button(panel.transform, "Button Close Grey", panel, "CloseClick");
		});
		Prefab("Prefabs/Building Panel", typeof(BuildingPanel), panel => {
			panel.GetComponent<BuildingPanel>().infoTooltipObject = Prefab("Prefabs/Info Tooltip", typeof(InfoTooltip));
			Text(panel.transform, "Text Level", "building.panel.level");
			foreach (string button in new[] { "Maintenance", "Upgrade", "Downgrade", "Delete" }) {
				Button(panel.transform, "Button " + button, panel, button + "Click");
				Text(panel.transform, "Button " + button + "/Text Type", "building.panel." + button.ToLower());
			}
			Button(panel.transform, "Button Close Grey", panel, "CloseClick");
		});

		foreach (BUILDING_TYPE type in Enum.GetValues(typeof(BUILDING_TYPE))) {
			Prefab("Prefabs/Lights/" + type + " Lights", typeof(BuildingLights), LightsParts);
			Prefab("Prefabs/Fire/" + type + " Fire", typeof(BuildingFire), fire => Particles(fire, "Level 1", 3, "Fire"));
		}
		foreach (string type in new[] { "BUSINESS", "RECYCLE" }) {
			Prefab("Prefabs/Pipesmoke/" + type + " Pipesmoke", typeof(BuildingPipeSmoke), smoke => {
				for (int level = 1; level <= BuildingConfig.LEVEL_MAX; level++) {
					Particles(smoke, "Level " + level + "/" + BuildingConfig.STATE_SHINY, 1, "Smoke");
					Particles(smoke, "Level " + level + "/" + BuildingConfig.STATE_NORMAL, 2, "Smoke");
					Particles(smoke, "Level " + level + "/" + BuildingConfig.STATE_RUNDOWN, 3, "Smoke");
				}
			});
		}
	}

	// Each level's window lights, and the street lights that wear out with the building's state
	private static void LightsParts(GameObject lights)
	{
		for (int i = 1; i <= BuildingConfig.LEVEL_MAX; i++) {
			Child(lights.transform, "Level " + i);
		}
		for (int i = 1; i <= 10; i++) {
			Child(lights.transform, "Streetlights/Street/Light " + i);
		}
	}

	// Particle spots under path, each making its particles from the prefab of that name when needed
	private static void Particles(GameObject go, string path, int count, string particles)
	{
		for (int i = 1; i <= count; i++) {
			Child(go.transform, path + "/" + particles + " " + i).AddComponent<ParticleInstantiater>().particlePrefab =
				Prefab("Prefabs/Particles/" + particles, typeof(ParticleSystem));
		}
	}

	// A sign's states, one child each, named as the state
	private static void SignStates(GameObject sign, Type states)
	{
		foreach (string state in Enum.GetNames(states)) {
			Child(sign.transform, state);
		}
	}
}
