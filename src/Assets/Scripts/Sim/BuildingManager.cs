/*
 * Drives the city's growth across three periods. Init gathers the plot components under each
 * period child of buildingObject. ReleasePlot then activates those plots one at a time, following
 * plotsReleaseOrder or a random fallback. SetCurrentPeriod shows the period children up to the
 * current one and passes the period on to the nature, road, vehicle and boat managers.
 * _plotsByPeriod and _numPlotsPerPeriod form a shared release pool that each release and each load
 * shrinks, so Init must fill them before Start, ReleaseNewPlots or a load touches them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public class BuildingManager : MonoSingleton<BuildingManager>
{                                                              

	/// <summary>
	/// The start building is looked up by this exact name under "Period 1", without the "New "
	/// prefix used for other plots.
	/// </summary>
	private const string START_BUILDING_NAME = "Building - 3.2 House District 1";
	
	public GameObject buildingObject;
	public string namePrefix;
	/// <summary>
	/// Ordered plots to release; entries are consumed by _currentPlotIndex, one per release.
	/// </summary>
	public List<NewBuilding> plotsReleaseOrder;

	public BUILDING_TYPE[] requiredBuildingsLevel1;
	public BUILDING_TYPE[] requiredBuildingsLevel2;
	public BUILDING_TYPE[] requiredBuildingsLevel3;

	/// <summary>
	/// Set by SetNewBusinessDistrict. The button-activation methods below need it set first.
	/// </summary>
	private Transform _businessDistrict;
	/// <summary>
	/// Gate for non-forced releases. While false, ReleaseNewPlots only checks for the tutorial
	/// buildings.
	/// </summary>
	private bool _hasTutorialBuildingsBeenBuilt;

	/// <summary>
	/// One list per period child, in hierarchy order, holding the plots still free to be released
	/// in that period.
	/// </summary>
	private List<List<NewBuilding>> _plotsByPeriod = new List<List<NewBuilding>>();
	/// <summary>
	/// Remaining release count per period, kept in step with _plotsByPeriod. When it reaches zero,
	/// ReleasePlot advances the period.
	/// </summary>
	private List<int> _numPlotsPerPeriod = new List<int>();
	private int _currentPlotIndex;
	/// <summary>
	/// Zero-based period index. Callers pass _currentPeriodIndex + 1 to the 1-3 SetCurrentPeriod
	/// methods.
	/// </summary>
	private int _currentPeriodIndex;
	/// <summary>
	/// Counts buildings that reported loading through UpdateBuildingLoadComplete, against
	/// _totalBuildingsToLoad.
	/// </summary>
	private int _buildingLoadCounter;
	private int _totalBuildingsToLoad;
	private bool _isBuildingLoadComplete;

	
	#region properties
	
	public Transform businessDistrict
	{
		get
		{
			return _businessDistrict;
		}
	}
	
	public bool isBuildingLoadComplete
	{
		get
		{
			return _isBuildingLoadComplete;
		}
	}
	
	#endregion	
	
	/// <summary>
	/// A loaded game restores indices and buildings from JSON. A new game force-releases two plots,
	/// then clears the tutorial flag that the forced call set, so later releases wait for the
	/// tutorial buildings.
	/// </summary>
	private void Start()
	{
		if (SaveGameManager.instance.isLoadingGame) {
			LoadGameValues(SaveGameManager.instance.cityJSON);
		} else {
			ReleaseNewPlots(2, true);
			_hasTutorialBuildingsBeenBuilt = false;
		}
		// Applies the restored or initial period to this manager and, through SetCurrentPeriod, to
		// the other managers.
		SetCurrentPeriod(_currentPeriodIndex + 1);
	}
	
	/// <summary>
	/// Hides every plot and records the available ones per period. It must run before any release
	/// or load, since both index these lists by period.
	/// </summary>
	public override void Init()
	{
		foreach (Transform period in buildingObject.transform) {
			List<NewBuilding> newPlots = new List<NewBuilding>();
			int nbNewPlot = 0;
			
			foreach (Transform plotTransform in period) {
				NewBuilding plot = plotTransform.GetComponent<NewBuilding>();
				if (plot != null) {
					plot.gameObject.SetActive(false);
					if (plot.isAvailable) {
						newPlots.Add(plot);
						nbNewPlot++;
					}
				}
			}
			
			_plotsByPeriod.Add(newPlots);
			_numPlotsPerPeriod.Add(nbNewPlot);
		}
	}

	public void SetCurrentPeriod(int period)
	{
		string name;
		int number;
		//At this point, period is a number from 1-3.
		
		if (!buildingObject) {
			D.Err("BuildingManager is missing 'Building Object' and will not proceed.");
			return;
		}
		if (namePrefix.Length == 0) {
			D.Err("BuildingManager is missing 'Name Prefix' and will not proceed.");
			return;
		}
		foreach (Transform child in buildingObject.transform) {
			name = child.name.ToLower();
			// The period digit is the character at index namePrefix.Length of the lowercased child
			// name.
			number = int.Parse(name.Substring(namePrefix.Length, 1));
			if (name.Contains("debug")) {
				Destroy(child.gameObject);
			} else if (number <= period) {
				child.gameObject.SetActive(true);
			} else {
				child.gameObject.SetActive(false);
			}
		}

		// Propagates the period so nature, roads, vehicles and boats switch together with the
		// buildings.
		MonoSingleton<NatureManager>.instance.SetCurrentPeriod(period);
		MonoSingleton<RoadManager>.instance.SetCurrentPeriod(period);
		MonoSingleton<VehicleManager>.instance.SetCurrentPeriod(period);
		MonoSingleton<BoatManager>.instance.SetCurrentPeriod(period);
	}

	
	/// <summary>
	/// Until the tutorial buildings exist, a non-forced call only runs the check, which may itself
	/// release two plots. A forced call marks the tutorial as done, then releases up to
	/// numToRelease plots while the period index is below 3.
	/// </summary>
	public void ReleaseNewPlots(int numToRelease = 1, bool isForced = false)
	{
		if (!isForced && !_hasTutorialBuildingsBeenBuilt) {
			CheckForTutorialBuildingsBuilt();
		} else {
			if (isForced) {
				_hasTutorialBuildingsBeenBuilt = true;
			}
			// Past the third period, nothing is released.
			if (_currentPeriodIndex + 1 > 3) {
				return;
			}

			for (int i = 0; i < numToRelease; i++) {
				ReleasePlot();
			}
		}
	}

	/// <summary>
	/// Same gate as the other overload, but it does not set the tutorial flag when forced. It
	/// passes currentPlot so ReleasePlot will not pick that plot.
	/// </summary>
	public void ReleaseNewPlots(NewBuilding currentPlot, int numToRelease = 1, bool isForced = false)
	{
		if (!isForced && !_hasTutorialBuildingsBeenBuilt) {
			CheckForTutorialBuildingsBuilt();
		} else {
			if (_currentPeriodIndex + 1 > 3) {
				return;
			}
			
			for (int i = 0; i < numToRelease; i++) {
				ReleasePlot(currentPlot);
			}
		}
	}
	
	/// <summary>
	/// Collects the active plots inside active period children that offer searchType. It then
	/// builds on one of them chosen at random, or warns and returns when none exists.
	/// </summary>
	public void AutoBuildBuilding(BUILDING_TYPE searchType)
	{
		NewBuilding newBuilding;
		List<NewBuilding> activeBuildings = new List<NewBuilding>();
		
		foreach (Transform period in buildingObject.transform) {
			if (period.gameObject.activeSelf) {
				foreach (Transform child in period) {
					newBuilding = child.GetComponent<NewBuilding>();
					if (newBuilding != null) {
						BUILDING_TYPE[] buildingTypes = newBuilding.buildings;
						for (int i = 0, l = buildingTypes.Length; i < l; i++) {
							if (newBuilding.gameObject.activeSelf && buildingTypes[i] == searchType) {
								activeBuildings.Add(newBuilding);
								break;
							}
						}
					}
				}
			}
		}
		
		int numberOfActiveBuildings = activeBuildings.Count;
		if (numberOfActiveBuildings == 0) {
			D.Warn("Trying to auto build a building, but there is no available plot.");
			return;
		}
		
		NewBuilding choice = activeBuildings[0];
		if (numberOfActiveBuildings > 1) {
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so every
			// collected index can be drawn.
			int random = UnityEngine.Random.Range(0, numberOfActiveBuildings);
			choice = activeBuildings[random];
		}
		choice.ChosenBuilding(searchType, true);
	}
	
	/// <summary>
	/// Reads the built flag from the building type's config.
	/// </summary>
	public bool CheckBuildingBuilt(BUILDING_TYPE type)
	{
		BuildingConfigObject config = BuildingConfig.instance.GetVariables(type);
		return config.engine.isBuilt;
	}
	
	/// <summary>
	/// Filters the offered types for the build-choice panel and caps the result at
	/// ChooseBuildingPanel.MAX_NUM_BTNS. NONE, HOUSE_RECTANGLE and BUSINESS are always kept. The
	/// stadium and theatre are kept only while neither is built. Every other type is kept only
	/// while it is not built.
	/// </summary>
	public BUILDING_TYPE[] CheckAvailableBuildings(BUILDING_TYPE[] types)
	{
		List<BUILDING_TYPE> typesList = new List<BUILDING_TYPE>();
		int len = types.Length;
		for (int i = 0; i < len; i++) {
			BUILDING_TYPE type = types[i];
			
			if (type == BUILDING_TYPE.NONE || type == BUILDING_TYPE.HOUSE_RECTANGLE) {
				typesList.Add(type);
			} else if (type == BUILDING_TYPE.BUSINESS) {
				typesList.Add(type);
			} else if (type == BUILDING_TYPE.CULTURE_STADIUM || type == BUILDING_TYPE.CULTURE_THEATRE) {
				BuildingConfigObject stadiumConfig = BuildingConfig.instance.GetVariables(BUILDING_TYPE.CULTURE_STADIUM);
				BuildingConfigObject theatreConfig = BuildingConfig.instance.GetVariables(BUILDING_TYPE.CULTURE_THEATRE);
				if (!stadiumConfig.engine.isBuilt && !theatreConfig.engine.isBuilt) {
					typesList.Add(type);
				}
			} else {
				BuildingConfigObject config = BuildingConfig.instance.GetVariables(type);
				if (config.engine.isBuilt == false) {
					typesList.Add(type);
				}
			}
		}
		len = typesList.Count;
		// total is the smaller of the filtered count and the button limit, and sizes the returned
		// array.
		int total = (len > ChooseBuildingPanel.MAX_NUM_BTNS ? ChooseBuildingPanel.MAX_NUM_BTNS : len);
		BUILDING_TYPE[] returnTypes = new BUILDING_TYPE[total];
		//If the remaining building count is 4 or less, return the types.
		//Else, the first three should be the desired one(s) (representative), and the last one should be House - Rectangle
		for (int i = 0; i < len; i++) {
			// When nothing was cut, every filtered type is copied in order.
			if (len <= total) {
				returnTypes[i] = typesList[i];
			} else {
				if (i < total-1) {
					returnTypes[i] = typesList[i];
				} else {
					// When cut, the first total-1 types are copied. The last slot keeps the type
					// at that index unless it is BUSINESS, NONE or HOUSE_RECTANGLE. In that case a
					// random index from 3 to len-1 is used. With a limit of 4 and 6 types, slot 3
					// is either type 3 or type 4 or 5.
					BUILDING_TYPE type = typesList[i];
					if (type == BUILDING_TYPE.BUSINESS || type == BUILDING_TYPE.NONE || type == BUILDING_TYPE.HOUSE_RECTANGLE) {
						int random = UnityEngine.Random.Range(3, len);
						returnTypes[i] = typesList[random]; 
					} else {
						returnTypes[i] = type;	
					}
					break;
				}
			}
		}

		return returnTypes;
	}
	
	/// <summary>
	/// Entering tutorial mode makes SCHOOL available. The GUI popup is refreshed in both cases.
	/// </summary>
	public void SetTutorialMode(bool isTutorial)
	{
		if (isTutorial) {
			BuildingConfigObject config = BuildingConfig.instance.GetVariables(BUILDING_TYPE.SCHOOL);
			config.engine.isAvailable = true;
		}
		GuiManager.instance.SetTutorialModeCurrentPopup();
	}
	
	public void SetNewBusinessDistrict(Building bld)
	{
		_businessDistrict = bld.transform;
	}
	
	/// <summary>
	/// Moves the business district collider's local z to 100 below the GUI blocker's z.
	/// ResetBusinessDistrict returns it to 0.
	/// </summary>
	public void ActivateBusinessDistrict()
	{
		Transform _businessDistrictCollider = buildingObject.transform.FindChild("Period 1/New Building - 3.3 Business District 1/Collider");
		Vector3 _tempPos = _businessDistrictCollider.localPosition;
		_tempPos.z = GuiManager.instance.blocker.position.z - 100;
		_businessDistrictCollider.localPosition = _tempPos;
	}
	
	/// <summary>
	/// Does nothing when no district was registered through SetNewBusinessDistrict.
	/// </summary>
	public void ResetBusinessDistrict()
	{
		if (_businessDistrict == null) {
			return;
		}
		Transform _businessDistrictCollider = buildingObject.transform.FindChild("Period 1/New Building - 3.3 Business District 1/Collider");
		Vector3 _tempPos = _businessDistrictCollider.localPosition;
		_tempPos.z = 0;
		_businessDistrictCollider.localPosition = _tempPos;
		Building bld = _businessDistrict.GetComponent<Building>();
		bld.ResetAfterTutorial();
	}
	
	public void ActivateMaintenanceButtonOnBusinessDistrict()
	{
		Building bld = _businessDistrict.GetComponent<Building>();
		bld.ActivateMaintenanceButton();
	}

	public void ActivateUpgradeButtonOnBusinessDistrict()
	{
		Building bld = _businessDistrict.GetComponent<Building>();
		bld.ActivateUpgradeButton();
	}

	public void ActivateDowngradeButtonOnBusinessDistrict()
	{
		Building bld = _businessDistrict.GetComponent<Building>();
		bld.ActivateDowngradeButton();
	}

	/// <summary>
	/// Concatenates the building lists of every non-null config, in config order. This order fixes
	/// the index each building saves under.
	/// </summary>
	public List<Building> GetActiveBuildings()
	{
		List<Building> buildings = new List<Building>();
		List<BuildingConfigObject> configs = BuildingConfig.instance.configs;
		for(int i = 0, len = configs.Count; i < len; i++){
			BuildingConfigObject config = configs[i];
			if(config == null){
				continue;
			}
			buildings.AddRange(config.buildings);
		}
		return buildings;
	}
	
	
	/// <summary>
	/// Each loaded building calls this once. When the count reaches the number read by
	/// LoadGameValues, loading is flagged complete and the game load starts.
	/// </summary>
	public void UpdateBuildingLoadComplete()
	{
		_buildingLoadCounter++;
		
		if (_buildingLoadCounter == _totalBuildingsToLoad) {
			_isBuildingLoadComplete = true;
			GameManager.instance.StartLoad();
		}
	}
	
	
	#region save/load	
	
	/// <summary>
	/// Writes the flags, indices and every building by index. It then records the names of plots
	/// that are active but unbuilt, so a load can reopen them.
	/// </summary>
	public void SaveGameValues(SimpleJSON.JSONNode node)
	{
		// Save general values
		node["BuildingManager"]["hasTutorialBuildingsBeenBuilt"].AsBool    = _hasTutorialBuildingsBeenBuilt;
		// currentPlotIndex is saved alongside the flags so releases resume at the same position in
		// plotsReleaseOrder.
		node["BuildingManager"]["currentPlotIndex"].AsInt                  = _currentPlotIndex;
		node["BuildingManager"]["currentPeriodIndex"].AsInt                = _currentPeriodIndex;
				
		// Save active buildings		
		List<Building> activeBuildings = GetActiveBuildings();
		int nbBuilding = activeBuildings.Count;
		for (int i = 0; i < nbBuilding; i++) {
			activeBuildings[i].SaveGameValues(node, i);
		}
		
		// Remove old values
		int nbSetBuilding = node["BuildingManager"]["Building"].Count;
		// Trims entries left from an earlier, larger save. Removing at nbBuilding repeatedly
		// shifts each later entry down. Going from 5 saved to 3 removes index 3 twice.
		if (nbSetBuilding > nbBuilding) {
			for (int i = nbBuilding; i < nbSetBuilding; i++) {
				node["BuildingManager"]["Building"].Remove(nbBuilding);
			}
		}
		
		
		// Save infos on plot still active, in order to remove them when loading the game
		int nbActivePlot = 0;
		// Scans every period for plot objects still shown, meaning released but not built.
		foreach (Transform period in buildingObject.transform) {
			foreach (Transform plotTransform in period) {
				NewBuilding plot = plotTransform.GetComponent<NewBuilding>();
				if (plot != null && plot.gameObject.activeSelf) {
					node["BuildingManager"]["Plot"][nbActivePlot]["plotName"] = plot.name;
					nbActivePlot++;
				}
			}
		}
		
		int nbSetActivePlot = node["BuildingManager"]["Plot"].Count;
		// Same trimming as for buildings, applied to the plot list.
		if (nbSetActivePlot > nbActivePlot) {			
			for (int i = nbActivePlot; i < nbSetActivePlot; i++) {
				node["BuildingManager"]["Plot"].Remove(nbActivePlot);
			}
		}
	}
	
	/// <summary>
	/// Restores the indices and flag, then rebuilds each saved building. It reactivates each saved
	/// plot and removes both from the release pool so they are not released again.
	/// </summary>
	private void LoadGameValues(SimpleJSON.JSONNode node)
	{
		// Load general values
		_hasTutorialBuildingsBeenBuilt = node["BuildingManager"]["hasTutorialBuildingsBeenBuilt"].AsBool;
		_currentPlotIndex              = node["BuildingManager"]["currentPlotIndex"].AsInt;
		_currentPeriodIndex            = node["BuildingManager"]["currentPeriodIndex"].AsInt;
		
		// Load buildings
		_totalBuildingsToLoad = node["BuildingManager"]["Building"].Count;
		// Each LoadBuilding is expected to end in a call to UpdateBuildingLoadComplete, which
		// compares against this count.
		for (int i = 0; i < _totalBuildingsToLoad; i++) {
			LoadBuilding(node, i);
		}		
	
		// Disable loaded plots
		int nbPlotToLoad = node["BuildingManager"]["Plot"].Count;
		for (int i = 0; i < nbPlotToLoad; i++) {
			string plotName = (string) node["BuildingManager"]["Plot"][i]["plotName"];
			Transform plotTransform = null;
			int periodID = 0; // is set to the period's index as soon as a period is found; useful to remove the plot announcement from _plotsByPeriod list.
			// Searches "Period 1" to "Period 3" for the plot name. periodID holds the index of the
			// period where the search stopped.
			for (int j = 1; j <= 3; j++) {
				periodID = j - 1;
				string fullName = "Period "+j+"/"+plotName;
				plotTransform = buildingObject.transform.Find(fullName);
				if (plotTransform != null) { 
					break;
				}
			}
			
			if (plotTransform == null) {
				D.Err("PLOT: Can't figure out the plot for the given name: '"+plotName+"'.");
			}
			
			plotTransform.gameObject.SetActive(true);
			
			// Since plots can be loaded later on, we need to remove the instance in the _plotsByPeriod's list so we do not release it later			
			_plotsByPeriod[periodID].Remove(plotTransform.GetComponent<NewBuilding>());
			// Keeps the per-period count equal to the list after the removal above.
			_numPlotsPerPeriod[periodID] --;
		}
	}
	
	/// <summary>
	/// Rebuilds one saved building by instantiating the Building prefab in place of its plot. It
	/// copies the plot's offsets, collider size and neighbours. It then hides the plot and drops it
	/// from the release pool.
	/// </summary>
	private void LoadBuilding(SimpleJSON.JSONNode node, int index)
	{
		string plotName = (string) node["BuildingManager"]["Building"][index]["plotName"];
		
		// The start building already exists in the scene, so only its values are loaded and no
		// plot bookkeeping applies.
		if (plotName == START_BUILDING_NAME) {			//Start Building exception because it is not named like the other plots
			Building startBuilding = buildingObject.transform.Find("Period 1/"+plotName).GetComponent<Building>();
			startBuilding.LoadGameValues(node, index);
			return;
		}

		int periodIndex = 0;
		Transform plotTransform = null;
		// Saved building names lack the "New " prefix that their plot objects carry.
		for (int j = 1; j <= 3; j++) {
			periodIndex = j - 1;
			string fullName = "Period "+j+"/New "+plotName;
			plotTransform = buildingObject.transform.Find(fullName);
			if (plotTransform != null) { 
				break;
			}
		}
		
		if (plotTransform == null) {
			D.Err("BUILDING: Can't figure out the plot for the given building name: '"+plotName+"'.");
		}
		
		NewBuilding plot = plotTransform.GetComponent<NewBuilding>();
		
		// import building
		BUILDING_TYPE buildingType = (BUILDING_TYPE)Enum.Parse(typeof(BUILDING_TYPE), (string) node["BuildingManager"]["Building"][index]["buildingType"]);
		// The prefab is loaded from the Resources folder at "Prefabs/Building" and parented under
		// the plot's period.
		GameObject buildingGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Building"));
		buildingGO.transform.parent = plot.transform.parent;
		Vector3 buildingPosition = plot.transform.position;
		buildingPosition.x += plot.menuOffsetPosition.x;
		buildingPosition.y += plot.menuOffsetPosition.y;
		buildingGO.transform.localPosition = buildingPosition;
		
		Building building = buildingGO.GetComponent<Building>();
		building.name = plotName;

		building.buildingType = buildingType;		
		building.menuOffsetPosition = plot.menuOffsetPosition;
		building.signPosition = plot.signPosition;
		building.newBuilding = plot;
		
		buildingGO.transform.localPosition = plot.transform.localPosition;
		buildingGO.SetActive(true);
		
		
		// The collider size is copied so that the building's clickable area matches the plot it
		// replaces.
		building.transform.FindChild("Collider").GetComponent<BoxCollider>().size = plot.transform.FindChild("Collider").GetComponent<BoxCollider>().size;
				
		building.LoadGameValues(node, index);
		// The plot is hidden only after the building has loaded its values. It then shares its
		// neighbours with the building.
		plot.gameObject.SetActive(false);
		plot.UpdateNeighbours(building);
		building.neighbours = plot.neighbours;

		// Removing the plot stops ReleasePlot from choosing it later.
		_plotsByPeriod[periodIndex].Remove(plot);
		_numPlotsPerPeriod[periodIndex] --;
	}
	
	#endregion
	

	#region private methods

	/// <summary>
	/// Passes once exactly one BUSINESS building and one SCHOOL building exist. It then sets the
	/// flag and releases two plots through the now-open gate.
	/// </summary>
	private void CheckForTutorialBuildingsBuilt()
	{
		BuildingConfigObject buildingConfig = BuildingConfig.instance.GetVariables(BUILDING_TYPE.BUSINESS);
		BuildingConfigObject schoolConfig = BuildingConfig.instance.GetVariables(BUILDING_TYPE.SCHOOL);
		if (buildingConfig.buildings.Count == 1 && schoolConfig.buildings.Count == 1 && schoolConfig.buildings.Count == 1) {
			_hasTutorialBuildingsBeenBuilt = true;
			ReleaseNewPlots(2, false);
		}
	}

	/// <summary>
	/// Releases one plot. It advances the period first if the current one has no plots left, and
	/// stops past period 3 or when plotsReleaseOrder is exhausted.
	/// </summary>
	private void ReleasePlot(NewBuilding currentPlot = null)
	{
		// With period index 0 and a count of 0, the index becomes 1 and SetCurrentPeriod(2)
		// updates every manager.
		if (_numPlotsPerPeriod[_currentPeriodIndex] == 0) {
			_currentPeriodIndex++;
			SetCurrentPeriod(_currentPeriodIndex + 1);
		}
		
		if (_currentPeriodIndex + 1 > 3) {
			return;
		}

		if (_currentPlotIndex >= plotsReleaseOrder.Count) {
			return;
		}
				
		List<NewBuilding> availablePlots = _plotsByPeriod[_currentPeriodIndex];
		NewBuilding plot = plotsReleaseOrder[_currentPlotIndex];
		// Falls back to a random plot of the current period when the ordered entry is missing,
		// equals currentPlot, or is already shown.
		if (plot == null || plot == currentPlot || plot.gameObject.activeSelf) { 	//if the plot is already active (user can build manually on nested announcement)
			plot = null;
			int nbAvailablePlots = availablePlots.Count;
			// The fallback walks the current period's list in the index order from
			// UniqueRandomList and takes the first plot whose isAvailable is set.
			List<int> allIndexes = Development.Random.UniqueRandomList(0, nbAvailablePlots - 1);
			for (int i = 0; i < nbAvailablePlots; i++) {
				if (availablePlots[allIndexes[i]].isAvailable) {		// The plot is activated, but not built
					plot = availablePlots[allIndexes[i]];
					break;
				}
			}			
		}
		if (plot == null) {		// no other plot of the period to release
			return;
		}
		
		if (_currentPlotIndex == 6) {
			IncidentManager.instance.UpdateIncidentTimeFromID("RECYCLE", 1); 	// Force the time of the incident so it releases the building on the next update from IM
		}
		
		plot.gameObject.SetActive(true);
		
		// The plot leaves the pool, and the building types it offers become selectable.
		availablePlots.Remove(plot);
		SetBuildingsAvailable(plot);
		
		// The index advances even when a fallback plot was used, so the ordered entry at that
		// position is skipped.
		_currentPlotIndex++;
		_numPlotsPerPeriod[_currentPeriodIndex]--;
	}

	/// <summary>
	/// Marks each building type listed on the plot as available in its config.
	/// </summary>
	private void SetBuildingsAvailable(NewBuilding plot)
	{
		BUILDING_TYPE[] buildings = plot.buildings;
		for (int i = 0, len = buildings.Length; i < len; i++){
			BUILDING_TYPE type = buildings[i];
			BuildingConfigObject config = BuildingConfig.instance.GetVariables(type);
			config.engine.isAvailable = true;
		}
	}

	#endregion
}
