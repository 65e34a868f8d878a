using UnityEngine;
using System.Collections.Generic;

using System;
using SimpleJSON;

/// <summary>
/// Shared coverage model for one service. It tracks that service's buildings and their cover
/// population, and pushes one cover score to all of them.
/// </summary>
[Serializable]
public class BuildingEngine {

	public int targetPopulationForBuild;
	public int targetPopulationForLevel1;
	public int targetPopulationForLevel2;
	public int targetPopulationForLevel3;
    public int newPrice = 10000;
	[Range(0f, 1f)] public float efficiencyShiny = 1f;
	[Range(0f, 1f)] public float efficiencyNormal = 0.7f;
	[Range(0f, 1f)] public float efficiencyRundown = 0.3f;
	[Range(0f, 1f)] public float efficiencyFire = 0.1f;

	public string newBuildIncidentID = "NEW_BUILDING";

	protected bool _isAvailable;
	protected bool _isBuilt;
	protected bool _isNeedingUpgrade;
	protected bool _hasNewBuildTriggered;

	protected float _coverPerc = 0.5f;

	protected float _happinessPerc = 1;

	protected List<Building> _buildings = new List<Building> ();

	protected int _coverPopulation;

	private int _currentLevel = 1;

	protected float _currentEfficiency;

	private bool _isCompletelyRundown;

	public float coverPerc {
		get {return _coverPerc;}
	}
	public bool isAvailable {
		get {return _isAvailable;}
		set {_isAvailable = value;}
	}
	public bool isBuilt {
		get {return _isBuilt;}
	}
	public bool isNeedingUpgrade {
		get {return _isNeedingUpgrade;}
	}

	void Start () {
		_coverPopulation = targetPopulationForBuild;
	}

	public virtual void Init (Building target) {
		_isBuilt = true;
		_isAvailable = true;
		_buildings.Add (target);
	}

	/// <summary>
	/// Stores level and state, then sets _coverPopulation to the level's target scaled by state
	/// efficiency and _happinessPerc. Returns that efficiency.
	/// </summary>
	public virtual float UpdateLevelAndState (Building target, int level = -1, string state = null, bool isCompletelyRundown = false) {

		_currentLevel = level;
		_isCompletelyRundown = isCompletelyRundown;

		int max = targetPopulationForLevel1;

		if(isCompletelyRundown) {
			// A completely rundown building covers 1 percent of the level 1 target, so 5000 gives
			// 50.
			max = Mathf.RoundToInt(targetPopulationForLevel1 * 0.01f);
		} else if (level == 2) {
			max = targetPopulationForLevel2;
		} else if (level == 3) {
			max = targetPopulationForLevel3;
		}
	
		_coverPopulation = CalculateMax (max, state);  // if state not 100%, multiply by its perc value

        // return value
        return _currentEfficiency;
	} 

	/// <summary>
	/// A score of 1 means full cover. It falls toward 0 when demand exceeds capacity, and goes
	/// negative when nothing supplies the service, floored at the period's maxPerc.
	/// </summary>
	public virtual void CalculateCover (float population) {
		
		if (!_isAvailable) {
			// 0.5 is the neutral score while the service is unavailable, or unbuilt and not yet
			// needed.
			_coverPerc = 0.5f;
		} else if (!_isBuilt && population < targetPopulationForBuild) {
			_coverPerc = 0.5f;
		} else {
			_isNeedingUpgrade = false;

            // check for period
            int period = TimeManager.instance.currentPeriod;
			// Later periods allow a deeper shortfall: -0.5 by default, -1 in period 2, -1.5 in
			// period 3.
			float maxPerc = -0.5f;
			if (period == 2) {
				maxPerc = -1;
			} else if (period == 3) {
				maxPerc = -1.5f;
			}

            // if == 0, means no building available yet to supply any people for this service
			if (_coverPopulation == 0) {
				// Population is a float, so this is float division. Target 10000 and population
				// 25000 give -1.5, then clipped to maxPerc.
				_coverPerc = -(population / targetPopulationForBuild) + 1;
				if (_coverPerc < maxPerc)
					_coverPerc = maxPerc;

			} else if (_isCompletelyRundown) {

				_coverPerc = maxPerc;
				
			} else {
				
				// if above a certain pop, a newer more updated building should be built
				//		meaning... if level == 2 && pop > targetPopForLevel3 OR if level = 1 && pop > targetPopForLevel2
				//		only bcause a one level, such as 3 already exits, the db wants to make sure a 2 get built 
				// 		before if it's not already
				int popCheck = targetPopulationForLevel3;
				if(_currentLevel == 1) { // if level 1, then check if pop is greater than targetPopForLevel2
					popCheck = targetPopulationForLevel2;
				} 

                // if NOT level 3 and pop > 2 or 1 pop, or totalpop > x.
				if (_currentLevel != 3 && population > popCheck) {
					
                    // what is the perc value taking totalpop / this special pop as a score
					_coverPerc = -(population / popCheck) + 1;
					if (_coverPerc < maxPerc)
						_coverPerc = maxPerc;
					_isNeedingUpgrade = true;

                    // else if its building is covering the pop properly / efficiently
                } else {
					// With cover 20000 and population 30000, num is 1.5 and _coverPerc is 1/3.
					float num = population / _coverPopulation;
					if (num <= 1) {
						_coverPerc = 1;
					} else {
						_coverPerc = 1 / (num*2);
					}
				}
			}
		}

		CheckForNewBuildIncident (population);

        SetCoverageOnBuildings();
	}

	public virtual void UpdatePeriod (int period) {}

	/// <summary>
	/// Adds to _happinessPerc, which scales capacity at the next UpdateLevelAndState.
	/// </summary>
	public void UpdateCoveragePercent (float changePerc) {
		_happinessPerc += changePerc;
	}

	public virtual void DeleteBuilding (Building building, bool isCalculatingCover = true) {

		_buildings.Remove(building);

		// Zeroes cover for the whole service, not just the removed building, until
		// UpdateLevelAndState runs again.
		_coverPopulation = 0;
		_currentEfficiency = 0;

		if (_buildings.Count == 0)
			_isBuilt = false;

		if (isCalculatingCover)
			CalculateCover(GameManager.instance.population);

	}

	// save 
	public virtual void SaveGameValues (JSONNode node) {
		
		// The save key is the runtime class name, so renaming a subclass changes where its data is
		// stored.
		string id = GetType().Name;

		node[id]["isNeedingUpgrade"].AsBool = _isNeedingUpgrade;
		node[id]["hasNewBuildTriggered"].AsBool = _hasNewBuildTriggered;

		node[id]["coverPerc"].AsFloat = _coverPerc;
		node[id]["coverPopulation"].AsInt = _coverPopulation;
		node[id]["happinessPerc"].AsFloat = _happinessPerc;

		node[id]["currentEfficiency"].AsFloat = _currentEfficiency;
		node[id]["isCompletelyRundown"].AsBool = _isCompletelyRundown;

		node[id]["currentLevel"].AsInt = _currentLevel;
	}

	// load
	public virtual void LoadGameValues (JSONNode node) {
		
		string id = GetType().Name;

		_isNeedingUpgrade = node[id]["isNeedingUpgrade"].AsBool;
		_hasNewBuildTriggered = node[id]["hasNewBuildTriggered"].AsBool;

		_coverPerc = node[id]["coverPerc"].AsFloat;
		_coverPopulation = node[id]["coverPopulation"].AsInt;
		_happinessPerc = node[id]["happinessPerc"].AsFloat;

		_currentEfficiency = node[id]["currentEfficiency"].AsFloat;
		_isCompletelyRundown = node[id]["isCompletelyRundown"].AsBool;

		_currentLevel = node[id]["currentLevel"].AsInt;
	}

    // calc actual cover pop allowed for building
	protected int CalculateMax (int max, string state) {
		
		_currentEfficiency = efficiencyShiny;
		if (state == "normal") {
			_currentEfficiency = efficiencyNormal;
		} else if (state == "rundown") {
			_currentEfficiency = efficiencyRundown;
		} else if (state == "fire") {
			_currentEfficiency = efficiencyFire;
		}
		// Max 20000, efficiency 0.7 and _happinessPerc 1 give 14000.
		return Mathf.RoundToInt (max * _currentEfficiency * _happinessPerc);
	}

	protected virtual void CheckForNewBuildIncident (float population) {

	}

	protected void SetCoverageOnBuildings () {
		foreach (Building building in _buildings) {
			building.SetCoverage(_coverPerc);
		}
	}
}
