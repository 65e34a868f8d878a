/*
 * Passes hover changes to the BuildingTints on the parent transform.
 */
using UnityEngine;

public class BuildingInteraction : MonoBehaviour {

	private BuildingTints _tint;

	void Start () {
		_tint = transform.parent.GetComponent<BuildingTints> ();
	}

	void OnHover (bool isOver) {
		_tint.SetHover (isOver);
	}
}
