/*
 * Turns job buildings into total job capacity and coverage. Each building's capacity for its level
 * and state is reported to GameManager. Coverage compares total jobs with the population maximum
 * scaled by JOBS_POPULATION_RATIO, is damped by the unemployment balance and the share of
 * completely rundown buildings, is clamped to 0 to 1, and is pushed to every building.
 */
using UnityEngine;

using System;

[Serializable]
public class BusinessEngine : BuildingEngine {

    public int numJobsLevel1 = 15000;
	public int numJobsLevel2 = 40000;
	public int numJobsLevel3 = 85000;

	[Range(0f, 1f)] public float unemploymentAcceptedPerc = 0.05f;

	public override void Init (Building target) {
		
		base.Init (target);
	}

	public override float UpdateLevelAndState (Building target, int level, string state, bool isCompletelyRundown = false) {

		int max = numJobsLevel1;

		if(isCompletelyRundown) {
			// A completely rundown building keeps 1% of the level-1 jobs.
			max = Mathf.RoundToInt(numJobsLevel1 * 0.01f);
		} else if(level == 2) {
			max = numJobsLevel2;
		} else if(level == 3) {
			max = numJobsLevel3;
		}

		max = CalculateMax (max, state);
		GameManager.instance.UpdateJobsMax (target, max);
        return _currentEfficiency;
	}

	public override void CalculateCover (float population) {

		float populationMax = GameManager.instance.populationMax;
		float populationMaxMin = populationMax * GameManager.JOBS_POPULATION_RATIO;

		float jMax = GameManager.instance.jobsMax;

		// With no jobs, coverage takes a negative value that depends on the period and returns
		// before the buildings are updated.
		if(jMax == 0) {

			int period = TimeManager.instance.currentPeriod;
			float maxPerc = -0.5f;
			if(period == 2) {
				maxPerc = -1;
			} else if(period == 3) {
				maxPerc = -1.5f;
			}

			_coverPerc = maxPerc;

			return;
		}

		float diff = 1;
		float jEmployed = GameManager.instance.jobsEmployed;
		float jUnemployed = GameManager.instance.jobsAvailable;

		if(jEmployed > 0 && jUnemployed > 0) {
			// Example: 900 available and 1000 employed give 0.818. The result is capped at 1.
			diff = jUnemployed / jEmployed / 1.1f;
			if(diff > 1)
				diff = 1;
		}

		_coverPerc = ( jMax / populationMaxMin ) * diff;

	

		int num = _buildings.Count;
		int numRund = 0;
		for (int i = 0; i < num; i++) {
			Building building = _buildings [i];
			if (building.isCompletelyRundown)
				numRund++;
		}

		float sub = 1f;
		if(numRund > 0) {
			// Example: 2 of 4 buildings completely rundown gives sub 0.5, which halves coverage.
			sub = 1 - ((float)numRund/num);
		}

		_coverPerc *= sub;


		if(_coverPerc > 1) {
			_coverPerc = 1;
		} else if(_coverPerc < 0) {
			_coverPerc = 0;
		}

		SetCoverageOnBuildings();
	}

	public override void DeleteBuilding (Building building, bool isCalculatingCover) {
		// The base call skips its own cover calculation, so cover is computed only after this
		// building's jobs are reported as -1.
		base.DeleteBuilding(building, false);

		GameManager.instance.UpdateJobsMax (building, -1);

		CalculateCover (GameManager.instance.population);
	}
}
