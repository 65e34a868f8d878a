using UnityEngine;

public class DestroyOnAwake : MonoBehaviour
{
	// Use this for initialization
	void Start() {
		// DestroyImmediate removes the whole object at once on its first frame, not just this
		// component.
		DestroyImmediate(gameObject);
	}
}
