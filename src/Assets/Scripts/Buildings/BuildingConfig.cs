/*
 * Central singleton that groups each building type's engine and its live building list into
 * BuildingConfigObject entries, and runs city-wide passes over them. Init first restores each
 * engine's saved values when a game is being loaded. It then calls GetVariables once per
 * BUILDING_TYPE value, which lazily creates and caches one config per engine, and gathers the nine
 * cached configs into _configs. The period, coverage, deterioration, incident, fire and night-mode
 * passes walk _configs in that fixed order and skip null entries, so Init must run before any of
 * them. The class also holds tunable numbers for deterioration, state thresholds and costs.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class BuildingConfig : MonoSingleton<BuildingConfig> {
	/// <summary>
	/// State names double as name parts: BuildingCycle appends them to sprite names, and
	/// BuildingPipeSmoke matches them against lowercased child names.
	/// </summary>
	public const string STATE_SHINY		= "shiny";
	public const string STATE_NORMAL	= "normal";
	public const string STATE_RUNDOWN	= "rundown";
	public const string STATE_FIRE		= "fire";
	
	public const int LEVEL_START_POINT 	= 1;
	/// <summary>
	/// BuildingCycle wraps its level back to 1 after passing this value.
	/// </summary>
	public const int LEVEL_MAX 	= 3;
	
	public const int WARNING_PERC = 10;
	public const string RANDOM 	= "random";
	
	
	public BusinessEngine	businessEngine;
	public HouseEngine		houseEngine;
	public StadiumEngine	stadiumEngine;
	public TheatreEngine	theatreEngine;
	public RecycleEngine	recycleEngine;
	public HospitalEngine	hospitalEngine;
	public PoliceEngine		policeEngine;
	public SchoolEngine		schoolEngine;
	public NAVEngine		navEngine;
	
	// deterioration
	public float deteriorateBaseLevel1 	= 5f;
	/// <summary>
	/// GetDeteriorateRate picks the base by level (level 1 gives 5, 2 gives 3, 3 gives 1); any
	/// other level falls back to the level 1 base.
	/// </summary>
	public float deteriorateBaseLevel2 	= 3f;
	public float deteriorateBaseLevel3 	= 1f;
	public float deteriorateFire  		= 1f;
	/// <summary>
	/// Whole-percent jitter applied around the base rate in GetDeteriorateRate, in both directions.
	/// </summary>
	public int deterioratePercentRnd 	= 5;
	
	// state ranges
	public int stateMinPercShiny		= 70;
	public int stateMinPercRundown		= 30;
	
	// cost
	public int maintenanceCostLevel1	= 1000000;
	/// <summary>
	/// GetMaintenanceCost maps level 1 and 2 to their own fields and every other level to the level
	/// 3 cost.
	/// </summary>
	public int maintenanceCostLevel2	= 1000000;
	public int maintenanceCostLevel3	= 1000000;
	
	public int upgradeCostLevel2		= 2500000;
	public int upgradeCostLevel3		= 7500000;

	[Tooltip("Delete earn percent is the percentage of the new build cost that is returned when deleting a building.")]
	public float deleteEarnPercent		= 0.6f;

	public int downgradeEarnLevel1		= 1000000;
	public int downgradeEarnLevel2		= 2500000;
	
	
	private BuildingConfigObject _businessObj;
	private BuildingConfigObject _stadiumObj;
	private BuildingConfigObject _theatreObj;
	private BuildingConfigObject _recycleObj;
	private BuildingConfigObject _hospitalObj;
	private BuildingConfigObject _houseObj;
	private BuildingConfigObject _policeObj;
	private BuildingConfigObject _schoolObj;
	private BuildingConfigObject _navObj;
	
	/// <summary>
	/// Filled once by Init in the order business, stadium, theatre, recycle, hospital, house,
	/// police, school, nav; that order decides which building SetNightModeBuilding picks and which
	/// of equal candidates GetBestStateBuilding keeps.
	/// </summary>
	private List<BuildingConfigObject> _configs;
	
	public List<BuildingConfigObject> configs {
		get	{ return _configs; }
	}
	
	public override void Init() {
		// Loading happens before any config exists, so the engines already carry restored values
		// when GetVariables attaches them to configs.
		if (MonoSingleton<SaveGameManager>.instance.isLoadingGame) {
			LoadGameValues(MonoSingleton<SaveGameManager>.instance.cityJSON);
		}
		
		// GetVariables caches on first call, so both house types share one config and the CULTURE
		// value returns or creates the stadium config rather than adding another.
		BUILDING_TYPE[] all = (BUILDING_TYPE[])System.Enum.GetValues(typeof(BUILDING_TYPE));
		foreach (BUILDING_TYPE type in all) {
			GetVariables(type);
		}
				
		_configs = new List<BuildingConfigObject>() { 
			_businessObj,
			_stadiumObj,
			_theatreObj,
			_recycleObj,
			_hospitalObj,
			_houseObj,
			_policeObj,
			_schoolObj,
			_navObj
		};
	}
	
	/// <summary>
	/// Places an incident on one building of the named type, unless some building of that type
	/// already shows this incident.
	/// </summary>
	public void ActivateIncidentEventOnBuilding(string buildingType, XMLNode node) {
		List<Building> buildings = new List<Building>();
		// 'house' and 'culture' are matched by hand because the configs carry
		// HOUSE_SQUARE/HOUSE_RECTANGLE and CULTURE_STADIUM/CULTURE_THEATRE types whose lowercased
		// names differ; culture uses stadiums and falls back to theatres only when the stadium
		// list is empty.
		if  (buildingType == "house") {
			buildings = _houseObj.buildings;
		} else if  (buildingType == "culture") {
			buildings = _stadiumObj.buildings;
			if (buildings.Count == 0)		buildings = _theatreObj.buildings;
		} else {
			int numConfigs = _configs.Count;
			for (int l = 0; l < numConfigs; l++) {
				BuildingConfigObject config = _configs[l];
				if (config == null) continue;
				
				// Other types compare against the enum name lowercased, so BUSINESS matches
				// 'business'; no match leaves the empty list and leads to the warning branch.
				string type = config.buildingType.ToString().ToLower();
				if (type == buildingType) {
					buildings = config.buildings;
					break;
				}
			}
		}
		
		if (buildings.Count > 0) {
			// check if this incident is active somewhere else
			bool canAdd = true;
			int numBuildings = buildings.Count;
			for (int o = 0; o < numBuildings; o++) {
				Building b = buildings[o];
				if (b.CheckForIncidentByNode(node)) {
					canAdd = false;
					break;
				}
			}
			
			if (canAdd) {
				List<int> rndIndices;
				// With two or more buildings the try order comes from UniqueRandomList over
				// 0..numBuildings-1; with one, new int[1] yields the single index 0.
				if (numBuildings > 1)	rndIndices = Development.Random.UniqueRandomList(0, numBuildings-1);
				else 					rndIndices = new List<int>(new int[1]);
				
				for (int i = 0; i < numBuildings; i++) {
					Building building = buildings[ rndIndices[i] ];
					// Stops at the first building that accepts the icon; if none accepts, the loop
					// simply ends.
					if (building.ActivateIncidentIcon(node)) {
						break;
					}
				}
				
				// Runs whenever the incident was not already active here, whether or not a
				// building accepted the icon.
				MonoSingleton<IncidentManager>.instance.UpdateIncidentTimeFromID(node.GetValue("id._text"), 90);
			}
		} else {
			// With no buildings of that type, the incident is dropped from the active set rather
			// than left waiting.
			D.Warn("Trying to add an event on a building that doesn't exist: '" + buildingType + "'. Incident removed from queue.");
			MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(node.GetValue("id._text"));
		}
	}
	
	/// <summary>
	/// Chooses a random building to set on fire, from all types when RANDOM is given, or from the
	/// named type, skipping buildings for which CheckForFireCrime is true.
	/// </summary>
	public Building GetBuildingToBurnOfType(string buildingType, string forcedBuildingName = null) {
		int numConfigs;
		List<Building> buildings = new List<Building>();
		// RANDOM pools qualifying buildings from every config and picks one uniformly; the int
		// Random.Range excludes its max, so the index stays in range. With none found it falls
		// through to the code below with an empty list and ends in the warning and null.
		if (buildingType == RANDOM) {
			numConfigs = _configs.Count;
			for (int l = 0; l < numConfigs; l++) {
				BuildingConfigObject config = _configs[l];
				if (config == null) continue;
				
				List<Building> configBuildings = config.buildings;
				int numBuildings = configBuildings.Count;
				for (int i = 0; i < numBuildings; i++) {
					Building bu = configBuildings[i];
					if (!bu.CheckForFireCrime()) buildings.Add(bu);
				}
			}
			if (buildings.Count > 0)	return buildings[ Random.Range(0, buildings.Count)];
			
		} else if (buildingType == "house") {
			buildings = _houseObj.buildings;
		} else if (buildingType == "culture") {
			buildings = _stadiumObj.buildings;
			if (buildings.Count == 0)		buildings = _theatreObj.buildings;
		
		} else {
			numConfigs = _configs.Count;
			for (int l = 0; l < numConfigs; l++) {
				BuildingConfigObject config = _configs[l];
				if (config == null) continue;
				
				string type = config.buildingType.ToString().ToLower();
				if (type == buildingType) {
					buildings = config.buildings;
					break;
				}
			}
		}
		
		// check if this building is on fire already (on a copy: the config's list stays whole)
		buildings = new List<Building>(buildings);
		// Walks backwards so RemoveAt never shifts an unvisited entry. A forced name returns the
		// first match from the end regardless of fire state; while a forced name is given, nothing
		// is removed.
		for (int i = buildings.Count-1; i >= 0; i--) {
			Building building = buildings[i];
			
			if (forcedBuildingName != null) {
				if (building.name == forcedBuildingName)	return building;
			} else if (building.CheckForFireCrime()) buildings.RemoveAt(i);
		}
		
		// E.g. three remaining buildings give Random.Range(0, 3), an index of 0, 1 or 2.
		if (buildings.Count > 0)	return buildings[ Random.Range(0, buildings.Count)];
		else {
			D.Warn("Trying to add fire on a building that doesn't exist: '" + buildingType + "'. Fire event is ignored.");
			return null;
		}
	}
	
	/// <summary>
	/// Returns the building with the highest deterioratePercent among those for which
	/// CheckForFireCrime is false. Starting at -1 lets any value of 0 or more qualify; a tie keeps
	/// the earlier building in _configs order, and null comes back when none qualifies.
	/// </summary>
	public Building GetBestStateBuilding() {
		Building foundBuilding = null;
		float highestDeterPerc = -1f;
		
		int numConfigs = _configs.Count;
		for (int l = 0; l < numConfigs; l++) {
			BuildingConfigObject config = _configs[l];
			if (config == null) continue;

			List<Building> configBuildings = config.buildings;
			int numBuildings = configBuildings.Count;
			for (int i = 0; i < numBuildings; i++) {
				Building building = configBuildings[i];
				if (!building.CheckForFireCrime() && building.deterioratePercent > highestDeterPerc) {
					highestDeterPerc = building.deterioratePercent;
					foundBuilding = building;
				}
			}
		}
		
		return foundBuilding;
	}
	
	/// <summary>
	/// Keeps slot 0 of NightModeManager.nightmodeObjects pointing at a building. It acts only when
	/// the slot is empty or holds the object about to be deleted, then takes the first building of
	/// the first non-empty config in _configs order. If no config has buildings, the slot keeps its
	/// value.
	/// </summary>
	public void SetNightModeBuilding(GameObject toBeDeleted = null) {
		GameObject curObj = MonoSingleton<NightModeManager>.instance.nightmodeObjects[0];
		bool doRefresh = false;
		if (toBeDeleted != null && toBeDeleted == curObj)						doRefresh = true;
		if (MonoSingleton<NightModeManager>.instance.nightmodeObjects[0] == null)	doRefresh = true;
		
		if (doRefresh == false) return;
		
		int numConfigs = _configs.Count;
		for (int l = 0; l < numConfigs; l++) {
			BuildingConfigObject config = _configs[l];
			if (config == null) continue;

			List<Building> configBuildings = config.buildings;
			int numBuildings = configBuildings.Count;
			if (numBuildings > 0) {
				MonoSingleton<NightModeManager>.instance.nightmodeObjects[0] = configBuildings[0].gameObject;
				break;
			}
		}
	}
	
	/// <summary>
	/// Forwards the period to each engine.
	/// </summary>
	public void SetCurrentPeriod(int period) {
		int numConfigs = _configs.Count;
		for (int l = 0; l < numConfigs; l++) {
			BuildingConfigObject config = _configs[l];
			if (config == null) continue;

			config.engine.UpdatePeriod(period);
		}
	}
	
	/// <summary>
	/// Recomputes each engine's coverage from the population.
	/// </summary>
	public void CalculateBuildingCoverage(float population) {
		// needs to be done before calculaing deterioration
		int numConfigs = _configs.Count;
		for (int l = 0; l < numConfigs; l++) {
			BuildingConfigObject config = _configs[l];
			if (config == null) continue;

			config.engine.CalculateCover(population);
		}
	}
	
	/// <summary>
	/// Asks each building's deteriorater to recompute its change; per the note above, run this
	/// after CalculateBuildingCoverage.
	/// </summary>
	public void CalculateDeteriorationOffsets() {
		int numConfigs = _configs.Count;
		for (int l = 0; l < numConfigs; l++) {
			BuildingConfigObject config = _configs[l];
			if (config == null) continue;

			List<Building> configBuildings = config.buildings;
			int numBuildings = configBuildings.Count;
			for (int i = 0; i < numBuildings; i++) {
				Building b = configBuildings[i];
				b.deteriorater.UpdateDeteriorateChange();
			}
		}
	}

	/// <summary>
	/// Example: level 2 takes base 3, and a jitter of -2 gives 3 * 0.98 = 2.94.
	/// </summary>
	public float GetDeteriorateRate(BUILDING_TYPE type, int level) {
		float detRate = deteriorateBaseLevel1;
		if (level == 2) {
			detRate = deteriorateBaseLevel2;
		} else if (level == 3) {
			detRate = deteriorateBaseLevel3;
		}
		
		// With the default of 5 the int overload yields -5 to 4, so the factor below lies between
		// 0.95 and 1.04.
		float rndPerc = Random.Range(-deterioratePercentRnd, deterioratePercentRnd);
		rndPerc = 1 + rndPerc*0.01f;
		detRate = detRate * rndPerc;
		return detRate;
	}
	
	/// <summary>
	/// Does coverage and deterioration in one pass, config by config: each config's buildings see
	/// their own engine's fresh coverage, while engines of later configs are not yet updated.
	/// </summary>
	public void MonthlyUpdates(float population) {
		int numConfigs = _configs.Count;
		for (int l = 0; l < numConfigs; l++) {
			BuildingConfigObject config = _configs[l];
			if (config == null) continue;

			config.engine.CalculateCover(population);
			
			List<Building> configBuildings = config.buildings;
			int numBuildings = configBuildings.Count;
			for (int i = 0; i < numBuildings; i++) {
				Building b = configBuildings[i];
				b.deteriorater.UpdateDeteriorateChange();
			}
		}
	}
	
	/// <summary>
	/// GetVariables may create the config on demand; for CULTURE it resolves to a built theatre
	/// first, then a built stadium, then whichever exists.
	/// </summary>
	public void SetDeteriorateChange(BUILDING_TYPE type, float changePerc, int numMonths, int numMonthsDelay = 0) {
		BuildingConfigObject config = MonoSingleton<BuildingConfig>.instance.GetVariables(type);
		int numBuildings = config.buildings.Count;
		for (int i = 0; i < numBuildings; i++) {
			Building b = config.buildings[i];
			b.deteriorater.SetDeteriorateChange(changePerc, numMonths, numMonthsDelay);
		}
	}
	
	/// <summary>
	/// Changes the engine's coverage percent, then refreshes every building of the type so its
	/// level state reflects the new value.
	/// </summary>
	public void SetCoverageChange(BUILDING_TYPE type, float changePerc) {
		BuildingConfigObject config = MonoSingleton<BuildingConfig>.instance.GetVariables(type);
		config.engine.UpdateCoveragePercent(changePerc);
		
		// update buildings so the changes are refledted
		int numBuildings = config.buildings.Count;
		for (int i = 0; i < numBuildings; i++) {
			Building b = config.buildings[i];
			b.RefreshLevelState();
		}
	}
	
	public int GetMaintenanceCost(int level) {
		if (level == 1)		return maintenanceCostLevel1;
		else if (level == 2)	return maintenanceCostLevel2;
		else					return maintenanceCostLevel3;
	}
	
	/// <summary>
	/// Maps an opinion attribute name to its engine; an unknown name returns null. 'culturePerc'
	/// prefers the stadium when BuildingManager reports one built, unlike GetVariables(CULTURE),
	/// which checks a built theatre first.
	/// </summary>
	public BuildingEngine GetEngine(string opinionAttribute) {
		BuildingEngine engine = null;
		
		if (opinionAttribute == "businessPerc")				engine = _businessObj.engine;
		else if (opinionAttribute == "firePolicePerc")		engine = _policeObj.engine;
		else if (opinionAttribute == "hospitalPerc")		engine = _hospitalObj.engine;
		else if (opinionAttribute == "housingPerc")			engine = _houseObj.engine;
		else if (opinionAttribute == "navPerc")				engine = _navObj.engine;
		else if (opinionAttribute == "recyclePerc")			engine = _recycleObj.engine;
		else if (opinionAttribute == "schoolPerc")			engine = _schoolObj.engine;
		else if (opinionAttribute == "culturePerc") {
			if (MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.CULTURE_STADIUM)) engine = _stadiumObj.engine;
			else																	   engine = _theatreObj.engine;
		} else if (opinionAttribute == "stadiumPerc")		engine = _stadiumObj.engine;
		else if (opinionAttribute == "theatrePerc")			engine = _theatreObj.engine;
		
		return engine;
	}
	
	/// <summary>
	/// Returns the cached config for a type, creating and caching it with its engine on first
	/// request; later requests return the same object.
	/// </summary>
	public BuildingConfigObject GetVariables(BUILDING_TYPE buildingType) {
		BuildingConfigObject config = null;
		
		switch (buildingType) {
			case BUILDING_TYPE.BUSINESS:
				if (_businessObj != null)	return _businessObj;
				
				config = new BuildingConfigObject(buildingType);
				config.engine = businessEngine;
				_businessObj = config;
				break;
				
			case BUILDING_TYPE.CULTURE_STADIUM:
				if (_stadiumObj != null)	return _stadiumObj;
				
				config = new BuildingConfigObject(buildingType);
				config.engine = stadiumEngine;
				_stadiumObj = config;
				break;
				
			case BUILDING_TYPE.CULTURE_THEATRE:
				if (_theatreObj != null)	return _theatreObj;
				
				config = new BuildingConfigObject(buildingType);
				config.engine = theatreEngine;
				_theatreObj = config;
				break;
				
			case BUILDING_TYPE.CULTURE:
				// CULTURE order: built theatre, built stadium, any stadium, any theatre; with
				// neither cached it creates the stadium config.
				if (_theatreObj != null && _theatreObj.engine.isBuilt)	return _theatreObj;
				if (_stadiumObj != null && _stadiumObj.engine.isBuilt)	return _stadiumObj;
				if (_stadiumObj != null)								return _stadiumObj;
				if (_theatreObj != null)								return _theatreObj;
				
				config = new BuildingConfigObject(BUILDING_TYPE.CULTURE_STADIUM);
				config.engine = stadiumEngine;
				_stadiumObj = config;
				break;
				
			case BUILDING_TYPE.RECYCLE:
				if (_recycleObj != null)	return _recycleObj;
				
				config = new BuildingConfigObject(buildingType);
				config.engine = recycleEngine;
				_recycleObj = config;
				break;
				
			case BUILDING_TYPE.HOSPITAL:
				if (_hospitalObj != null)	return _hospitalObj;

				config = new BuildingConfigObject(buildingType);
				config.engine = hospitalEngine;
				_hospitalObj = config;
				break;
				
			// Both house shapes share one config, whose buildingType is whichever shape was
			// requested first.
			case BUILDING_TYPE.HOUSE_SQUARE:
			case BUILDING_TYPE.HOUSE_RECTANGLE:
				if (_houseObj != null)	return _houseObj;

				config = new BuildingConfigObject(buildingType);
				config.engine = houseEngine;
				_houseObj = config;
				break;
				
			case BUILDING_TYPE.FIRE_POLICE:
				if (_policeObj != null)	return _policeObj;

				config = new BuildingConfigObject(buildingType);
				config.engine = policeEngine;
				_policeObj = config;
				break;
				
			case BUILDING_TYPE.SCHOOL:
				if (_schoolObj != null)	return _schoolObj;

				config = new BuildingConfigObject(buildingType);
				config.engine = schoolEngine;
				_schoolObj = config;
				break;
				
			case BUILDING_TYPE.NAV:
				if (_navObj != null)	return _navObj;
		
				config = new BuildingConfigObject(buildingType);
				config.engine = navEngine;
				_navObj = config;
				break;
				
			// Unhandled types log the type and return null.
			default:
				D.Log("The building type chosen has not been implemented in the Config class: '" + buildingType.ToString() + "'.");
				break;
		}
		
		return config;
	}
	
	/// <summary>
	/// Each engine writes its own values into the same node.
	/// </summary>
	public void SaveGameValues(JSONNode node) {
		businessEngine.SaveGameValues(node);
		houseEngine.SaveGameValues(node);
		stadiumEngine.SaveGameValues(node);
		theatreEngine.SaveGameValues(node);
		recycleEngine.SaveGameValues(node);
		hospitalEngine.SaveGameValues(node);
		policeEngine.SaveGameValues(node);
		schoolEngine.SaveGameValues(node);
		navEngine.SaveGameValues(node);
	}
	
	/// <summary>
	/// Called only from Init when a save is loading, before the configs are built.
	/// </summary>
	private void LoadGameValues(JSONNode node) {
		businessEngine.LoadGameValues(node);
		houseEngine.LoadGameValues(node);
		stadiumEngine.LoadGameValues(node);
		theatreEngine.LoadGameValues(node);
		recycleEngine.LoadGameValues(node);
		hospitalEngine.LoadGameValues(node);
		policeEngine.LoadGameValues(node);
		schoolEngine.LoadGameValues(node);
		navEngine.LoadGameValues(node);
	}
}
