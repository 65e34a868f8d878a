/*
 * Stadiums become available in period 3 and set the new-build flag once, when available, unbuilt
 * and population passes the target. Building one outside a game load resets the SCHOOL_OR_STADION
 * incident time to 360. Deleting one removes that incident from the active ones.
 */
using UnityEngine;
using System;

[Serializable]
public class StadiumEngine : BuildingEngine {

	public override void Init (Building target) {

		// While a save is loading, the incident timer is left as loaded.
		if (!SaveGameManager.instance.isLoadingGame) {
			IncidentManager.instance.UpdateIncidentTimeFromID ("SCHOOL_OR_STADION", 360);
		}

		base.Init (target);
	}

	// periodChanges
	public override void UpdatePeriod (int period) {
		if (period == 3) {
			_isAvailable = true;
		}
	}

	public override void DeleteBuilding (Building building, bool isCalculatingCover = true) {
		
		IncidentManager.instance.RemoveIncindentFromActive ("SCHOOL_OR_STADION");

		base.DeleteBuilding (building,isCalculatingCover);
	}

	// check new build trigger
	protected override void CheckForNewBuildIncident (float population) {

		base.CheckForNewBuildIncident (population);
		
		if (!_isAvailable)
			return;
		
		if (_isBuilt)
			return;
		
		if (_hasNewBuildTriggered)
			return;
		
		if (population > targetPopulationForBuild) {
			_hasNewBuildTriggered = true;
		}
	}
}
