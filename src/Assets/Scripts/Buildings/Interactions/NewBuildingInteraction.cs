/*
 * Passes hover changes to the NewBuildingTints on the parent transform.
 */
using UnityEngine;

public class NewBuildingInteraction : MonoBehaviour {
	
	private NewBuildingTints _tint;
	
	void Start () {
		_tint = transform.parent.GetComponent<NewBuildingTints> ();
	}
	
	void OnHover (bool isOver) {
		_tint.SetHover (isOver);
	}
}
