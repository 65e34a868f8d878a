/*
 * Shows only the boat children whose period digit matches the given period. It hides the other
 * boat children and destroys any child with "debug" in its name.
 */
using UnityEngine;

public class BoatManager : MonoSingleton<BoatManager>
{
	public GameObject boatObject;
	public string namePrefix;
	
	public override void Init()
	{

	}

	public void SetCurrentPeriod(int period)
	{
		string name;
		int nb;
		//At this point, period is a number from 1-3.
		
		if (!boatObject) {
			D.Err("BoatManager is missing 'Boat Object' and will not proceed.");
			return;
		}
		if (namePrefix.Length == 0) {
			D.Err("BoatManager is missing 'Name Prefix' and will not proceed.");
			return;
		}
		foreach (Transform child in boatObject.transform) {
			name = child.name.ToLower();
			if (name.Contains("debug")) {
				Destroy(child.gameObject);
			} else {
				// The period is the one character after namePrefix.Length. With a 5-character
				// prefix, a child named "boats2" yields 2.
				nb = int.Parse(name.Substring(namePrefix.Length, 1));
				if (nb == period) {
					child.gameObject.SetActive(true);
				} else {
					child.gameObject.SetActive(false);
				}
			}
		}
    }
}
