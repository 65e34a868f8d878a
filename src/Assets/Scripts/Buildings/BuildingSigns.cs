/*
 * Runs two alert signs over a building, one for coverage and one for incidents, each made from its
 * prefab and parented under this transform. The two Show methods set up their sign, then ShowSign
 * places it in the ground slot, or stacks it above if the other sign is already showing. The two
 * Hide methods hide their sign and move the other one down if it was stacked. Start may run before
 * Unity calls it, and the flag makes sure the signs are created only once.
 */
using UnityEngine;

public class BuildingSigns : MonoBehaviour {

	private const int SECOND_SIGN_Y = 55;

	public GameObject coveragePrefab;
	public GameObject incidentPrefab;

	private CoverageSign _signCoverage;
	private IncidentSign _signIncident;

	private bool _hasStarted = false;

	void Start () {

		// The Show methods call Start directly, so this guard stops the signs being created a
		// second time when Unity later calls Start.
		if (_hasStarted)
			return;
		
		_hasStarted = true;

		GameObject go = (GameObject)Instantiate(coveragePrefab);
		_signCoverage = go.GetComponent<CoverageSign>();
		// The prefab's local position is read before reparenting and written back after it, so the
		// prefab's offset becomes the offset under the building.
		Vector3 pos = _signCoverage.transform.localPosition;
		_signCoverage.transform.parent = transform;
		_signCoverage.transform.localPosition = pos;

		go = (GameObject)Instantiate(incidentPrefab);
		_signIncident = go.GetComponent<IncidentSign>();
		pos = _signIncident.transform.localPosition;
		_signIncident.transform.parent = transform;
		_signIncident.transform.localPosition = pos;
	}

	public void ShowIncident (string state) {

		if (!_hasStarted)
			Start ();
		
		_signIncident.Setup (state);

		ShowSign (_signIncident);
	}
	public void HideIncident () {

		_signIncident.Hide ();

		// A coverage sign with a nonzero y was stacked above the incident sign, so it drops to the
		// ground slot once that sign is gone.
		if (_signCoverage.isShowing) {
			if (_signCoverage.transform.localPosition.y != 0)
				_signCoverage.ShiftToGround ();
		}
	}

	public void ShowCoverage (CoverageSign.COVERAGE_STATES state, float coverPerc = -1) {

		if (!_hasStarted)
			Start ();

		_signCoverage.Setup (state, coverPerc);

		ShowSign (_signCoverage);
	}
	public void HideCoverage () {

		_signCoverage.Hide ();

		if (_signIncident.isShowing) {
			if (_signIncident.transform.localPosition.y != 0)
				_signIncident.ShiftToGround ();
		}
	}

	private void ShowSign (BuildingAlertSign sign) {

		if (sign.isShowing)
			return;

		// signShowing is the other sign, the one this sign may have to stack above.
		BuildingAlertSign signShowing = _signCoverage;
		if (sign == _signCoverage) {
			signShowing = _signIncident;
		}

		if (sign.isShowing) {
			sign.Hide ();

			if (signShowing.isShowing) {
				if (signShowing.transform.localPosition.y != 0)
					signShowing.ShiftToGround ();
			}
		} else {
			// A sign shown on its own sits at the origin with z -10. If the other sign is already
			// up, this one goes to y 55 with z 0, above it.
			Vector3 pos = Vector3.zero;
			pos.z = -10;

			if (signShowing.isShowing) {
				pos.y = SECOND_SIGN_Y;
				pos.z = 0;
			} 

			sign.transform.localPosition = pos;

			sign.Show ();
		}
	}

}
