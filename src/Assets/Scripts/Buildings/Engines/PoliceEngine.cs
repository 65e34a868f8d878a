/*
 * Police become available in period 2 and set the new-build flag like other services. After each
 * base cover calculation, they may trigger a fire or crime incident at random, no sooner than 0.23
 * of time percent after the last one.
 */
using UnityEngine;
using System;

[Serializable]
public class PoliceEngine : BuildingEngine {

	/// <summary>
	/// This is the TimeManager percent when the last incident fired, and it starts the next waiting
	/// interval.
	/// </summary>
	private float _currentTimePercent;
    
	// incidents from a built station only trigger while coverage is below this perc
	public static float targetPerc = 0.8f;

	override public void Init (Building target) {

		base.Init (target);
	}

	public override void UpdatePeriod (int period) {
		if (period == 2) {
			_isAvailable = true;
		}
	}

	public override void CalculateCover (float population) {

		base.CalculateCover (population);

		// after, check for incident
		CheckForIncident ();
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

	private void CheckForIncident () {

		if (!_isAvailable)
			return;

		if (_coverPerc >= 1f)
			return;


		// check in intervals using percVal
		if (TimeManager.instance.currentPercent < _currentTimePercent + 0.23f) {
			return;
		}

		bool hasIncident = false;

		if (_coverPerc < 0) {

			float perc = Mathf.Abs (_coverPerc);
			if (perc > 1)
				perc = 1;

			if (_coverPerc < 0) {
				
				// Example: coverage -0.5 gives perc 0.5, so only draws of 0 to 19 fall under 10,
				// which is 20 chances in 101.
				float rNum = UnityEngine.Random.Range (0, 101) * (1 - perc);
				if (rNum < 10) {
					hasIncident = true;
				}
			}

		} else if (_isBuilt && _coverPerc < targetPerc) {

			// Example: coverage 0.5 means only draws of 0 and 1 give under 1, which is 2 chances
			// in 101.
			float rNum = UnityEngine.Random.Range (0, 101) * _coverPerc;

			if (rNum < 1) {
				hasIncident = true;
			}
		}

		if (hasIncident) {
			
			// The timestamp is set before the building check, so the wait restarts even when no
			// incident can be raised.
			_currentTimePercent = TimeManager.instance.currentPercent;

			Building building = BuildingConfig.instance.GetBestStateBuilding();

			// can't get incident because no building available.
			if (!building)
				return;

			// Draws 0 to 49 mean fire, 50 of 101, and the rest mean crime.
			if (UnityEngine.Random.Range (0, 101) < 50) {
				IncidentManager.instance.TriggerIncident ("FIRE_SOMEWHERE", "1/0/0/0");
			} else { 
				IncidentManager.instance.TriggerIncident ("CRIME_SOMEWHERE", "1/0/0/0");
			}

		}
	}
}
