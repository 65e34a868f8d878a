/*
 * Shows only the vehicle children whose period digit equals the current period and hides all the
 * others, so each period has its own vehicle set. Children with "debug" in their name are
 * destroyed.
 */
using UnityEngine;

public class VehicleManager : MonoSingleton<VehicleManager>
{
    public GameObject vehicleObject;
    public string namePrefix;
    
    public override void Init()
    {

    }

    public void SetCurrentPeriod(int period)
    {
        string name;
        int nb;
        //At this point, period is a number from 1-3.
        
        if (!vehicleObject) {
            D.Err("VehicleManager is missing 'Vehicle Object' and will not proceed.");
            return;
        }
        if (namePrefix.Length == 0) {
            D.Err("VehicleManager is missing 'Name Prefix' and will not proceed.");
            return;
        }
        foreach (Transform child in vehicleObject.transform) {
            name = child.name.ToLower();
            if (name.Contains("debug")) {
                Destroy(child.gameObject);
            } else {
                // The digit is the character at index namePrefix.Length of the lowercased name. A
                // non-digit there makes int.Parse throw a FormatException.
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
