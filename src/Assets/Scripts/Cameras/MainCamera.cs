/*
 * Spawns at most one click-blocker from a prefab near the main camera and parents it here; UnBlock
 * destroys it so that Block can spawn it again.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour 
{
	public GameObject clickBlockerPrefab;
	private GameObject clickBlocker;
	
	public void Block(Vector3 offset = default(Vector3))
	{
		if(clickBlocker==null)
		{
			// The blocker sits one unit beyond the camera along world z, shifted by offset.
			Vector3 pos = new Vector3(Camera.main.transform.position.x+offset.x,Camera.main.transform.position.y+offset.y,Camera.main.transform.position.z + 1 + offset.z);
			clickBlocker = (GameObject)Instantiate(clickBlockerPrefab, pos, Quaternion.identity);
			clickBlocker.transform.parent = this.transform;
		}
	}
	
	public void UnBlock()
	{
		if(clickBlocker!=null)
		{
			Destroy(clickBlocker);
			clickBlocker = null;
		}
	}

}
