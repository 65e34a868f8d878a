using UnityEngine;

// A sign above a building; it pops up on Show and shrinks away on Hide. Its children are its states, one shown at a time.
public class BuildingAlertSign : MonoBehaviour {

	private bool _isShowing;

	public bool isShowing {
		get { return _isShowing; }
	}

	void Awake () {
		transform.localScale = Vector3.zero;
	}

	public void Show () {
		_isShowing = true;
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.6f, "easetype", iTween.EaseType.easeOutElastic));
	}

	public void Hide () {
		_isShowing = false;
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad));
	}

	// The other sign is gone: move down to its place
	public void ShiftToGround () {
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "islocal", true, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
	}

	protected void SetState (string state) {
		foreach (Transform child in transform) {
			child.gameObject.SetActive(child.name.ToLower() == state.ToLower());
		}
	}
}
