/*
 * Hospitals become available in period 2. During cover calculation, the new-build flag is set
 * once, when hospitals are available, none is built and population exceeds
 * targetPopulationForBuild.
 */
using UnityEngine;
using System;

[Serializable]
public class HospitalEngine : BuildingEngine {

	override public void Init (Building target) {
		
		base.Init (target);
	}

	// periodChanges
	public override void UpdatePeriod (int period) {
		if (period == 2) {
			_isAvailable = true;
		}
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
