/*
 * Keeps only the road set for the current tk2d platform and shows roads by period. Init picks the
 * "1x" or "2x" child and destroys the other. SetCurrentPeriod then shows the roads numbered up to
 * the period and hides their numbered cover children for reached periods. SetCurrentPeriod walks
 * _currentPlatform, so Init must run first.
 */
using UnityEngine;

public class RoadManager : MonoSingleton<RoadManager>
{
	public GameObject roadObject;
	public string namePrefix;
	public float updateInterval = 2f;

	public string hideNamePrefix;

	private Transform _currentPlatform;

	public override void Init()
	{
		//Destroy the inactive platform child
		_currentPlatform = roadObject.transform.Find(tk2dSystem.CurrentPlatform);
		_currentPlatform.gameObject.SetActive(true);
		// Any platform name other than "1x" destroys the "1x" set.
		if (tk2dSystem.CurrentPlatform == "1x") {
			Destroy(roadObject.transform.Find("2x").gameObject);
		} else {
			Destroy(roadObject.transform.Find("1x").gameObject);
		}
	}

	public void SetCurrentPeriod(int period)
	{
		string name;
		int number;
		//At this point, period is a number from 1-3.
		
		if (!roadObject) {
			D.Err("RoadManager is missing 'Road Object' and will not proceed.");
			return;
		}
		if (namePrefix.Length == 0) {
			D.Err("RoadManager is missing 'Name Prefix' and will not proceed.");
			return;
		}
		if (hideNamePrefix.Length == 0) {
			D.Err("RoadManager is missing 'Hide Name Prefix' and will not proceed.");
			return;
		}
		
		foreach (Transform child in _currentPlatform) {
			name = child.name.ToLower();
			if (name.Contains("debug")) {
				Destroy(child.gameObject);
			} else {
				number = int.Parse(name.Substring(namePrefix.Length, 1));
				if (number <= period) {
					child.gameObject.SetActive(true);
					// For period 2, the children hideNamePrefix+"1" and +"2" are hidden and +"3"
					// and +"4" are shown. These child names are matched as written, not
					// lowercased.
					for (int i = 1; i <= 4; i++) {
						Transform childToHide = child.FindChild(hideNamePrefix + i);
						if (childToHide != null) {
							if (i <= period) {
								childToHide.gameObject.SetActive(false);
							} else {
								childToHide.gameObject.SetActive(true);
							}
						}
					}
				} else {
					child.gameObject.SetActive(false);
				}
			}
		}

	}
}
