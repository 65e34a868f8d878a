/*
 * Keeps each nature child visible from the start up to its own period. A child whose period digit
 * is at or above the current period is shown and lower ones are hidden. Static children are left
 * untouched and debug children are destroyed.
 */
using UnityEngine;

public class NatureManager : MonoSingleton<NatureManager>
{
	public GameObject natureObject;
	public string namePrefix;
	
	public override void Init()
	{

	}

	public void SetCurrentPeriod(int period)
	{
		string name;
		int number;
		//At this point, period is a number from 1-3.
		
		if (!natureObject) {
			D.Err("NatureManager is missing 'Nature Object' and will not proceed.");
			return;
		}
		if (namePrefix.Length == 0) {
			D.Err("NatureManager is missing 'Name Prefix' and will not proceed.");
			return;
		}
		foreach (Transform child in natureObject.transform) {
			name = child.name.ToLower();
			if (name.Contains("debug")) {
				Destroy(child.gameObject);
			} else if (name.Contains("static")) {	//don't do anything with the static element
				continue;
			} else {
				number = int.Parse(name.Substring(namePrefix.Length, 1));
				// With period 2, a child numbered 3 stays active and one numbered 1 is hidden.
				if (number >= period) {
					child.gameObject.SetActive(true);
				} else {
					child.gameObject.SetActive(false);
				}
			}
		}
    }
}
