using UnityEngine;

// Marks an incident waiting on the building; the marker state is the mood of the incident (happy, neutral).
public class IncidentSign : BuildingAlertSign {

	public void Setup (string markerState) {
		SetState(markerState);
	}
}
