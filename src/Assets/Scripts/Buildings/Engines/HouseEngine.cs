/*
 * Turns housing buildings into population capacity and coverage. Each building's capacity for its
 * level and state is reported to GameManager. Coverage compares the population maximum with jobs
 * divided by JOBS_POPULATION_RATIO, is damped when population outgrows housing and by the share of
 * completely rundown buildings, is clamped to 0 to 1, and is pushed to every building.
 */
using UnityEngine;
using System;

[Serializable]
public class HouseEngine : BuildingEngine {

    public int populationLevel1 = 25000;
    public int populationLevel2 = 60000;
    public int populationLevel3 = 125000;

	override public void Init (Building target) {
		
		base.Init (target);
	}

	public override float UpdateLevelAndState (Building target, int level, string state, bool isCompletelyRundown = false) {
		
		int pop = populationLevel1;
		if(isCompletelyRundown) {
			// A completely rundown house keeps 1% of the level-1 population.
			pop = Mathf.RoundToInt(populationLevel1 * 0.01f);
		} else if (level == 2) {
			pop = populationLevel2;
		} else if (level == 3) {
			pop = populationLevel3;
		}
		pop = CalculateMax (pop, state);
		GameManager.instance.UpdatePopulationMax (target, pop);

        return _currentEfficiency;
	}

	public override void CalculateCover (float population) {
		
		float jobsMax = GameManager.instance.jobsMax;
		float jobsMaxMin = jobsMax / GameManager.JOBS_POPULATION_RATIO;
		
		float popMax = GameManager.instance.populationMax;
		
		// With no housing at all, coverage takes a negative value that depends on the period and
		// returns before the buildings are updated.
		if (popMax == 0) {
			
			int period = TimeManager.instance.currentPeriod;
			float maxPerc = -0.5f;
			if (period == 2) {
				maxPerc = -1;
			} else if (period == 3) {
				maxPerc = -1.5f;
			}
			
			_coverPerc = maxPerc;
			
			return;
		}
		
		float diff = 1;
		
		// Example: popMax 50000 and population 60000 give 0.667. A population of 0 gives infinity,
		// which the cap turns into 1.
		diff = popMax / population / 1.25f;
		
		if (diff > 1)
			diff = 1;
		
		_coverPerc = (popMax / jobsMaxMin) * diff;

		int num = _buildings.Count;
		int numRund = 0;
		for (int i = 0; i < num; i++) {
			Building building = _buildings [i];
			if (building.isCompletelyRundown)
				numRund++;
		}
		
		float sub = 1f;
		if(numRund > 0) {
			sub = 1 - ((float)numRund/num);
		}
		
		_coverPerc *= sub;

		if (_coverPerc > 1) {
			_coverPerc = 1;
		} else if (_coverPerc < 0) {
			_coverPerc = 0;
		}

		SetCoverageOnBuildings();
	}

	public override void DeleteBuilding (Building building, bool isCalculatingCover) {
		// The base call skips its own cover calculation, so cover is computed only after this
		// house's population is reported as -1.
		base.DeleteBuilding(building, false);
		
		GameManager.instance.UpdatePopulationMax (building, -1);
		
		CalculateCover (GameManager.instance.population);
	}

}
