/*
 * Shrinks the siren to zero scale over 0.4 seconds with iTween, then destroys its GameObject.
 */
using UnityEngine;

public class BuildingSiren : MonoBehaviour {
	
	public void StopSiren () {

		iTween.ScaleTo (gameObject, iTween.Hash (
			"scale", Vector3.zero,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "Destroy"
		));
	}

	private void Destroy () {
		Destroy (gameObject);
	}
}
