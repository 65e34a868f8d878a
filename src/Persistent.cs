/*
 * Clones each child prefab under one object that survives scene loads, keeps the screen awake, and
 * picks the 2x tk2d texture set on screens taller than 768 pixels.
 */
using UnityEngine;

public class Persistent : MonoBehaviour
{
	public static bool UseRetinaTextures = true;

	public static bool isFullscreen;
	public Transform[] children;

	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		foreach(Transform go in children)
		{
			var t = (Transform)Instantiate(go, new Vector3(0, 0, 100), Quaternion.identity);
			// Instantiate names clones with a "(Clone)" suffix, so the prefab's own name is
			// restored.
			t.name = go.name;
			t.parent = transform;
		}
		
		DontDestroyOnLoad(transform.gameObject);

		if (Screen.height > 768 && UseRetinaTextures)
		{
			tk2dSystem.CurrentPlatform = "2x";
		}
		else 
		{
			tk2dSystem.CurrentPlatform = "1x";
		}
		
		D.Log("tk2dSystem.CurrentPlatform = " + tk2dSystem.CurrentPlatform);
	}
}
