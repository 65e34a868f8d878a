using UnityEngine;

// Shows how well the building's service covers the population.
public class CoverageSign : BuildingAlertSign {

	public enum COVERAGE_STATES { GOOD, BAD, NEUTRAL, UPGRADE }

	public void Setup (COVERAGE_STATES state, float coverPerc) {
		SetState(state.ToString());
	}
}
