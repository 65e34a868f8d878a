/*
 * Animates one passing object for the preloader. It travels a shared iTweenPath over ANIM_SPEED
 * seconds, grows in, rotates from -20 through 0 to 20 degrees, shrinks, and deactivates itself at
 * the end; ObjectController triggers Animate.
 */
using UnityEngine;

public class ObjectAnimation : MonoBehaviour
{
	public const int ANIM_SPEED = 5;
	
	/// <summary>
	/// These fields are static, so every instance shares one path array that is loaded once;
	/// _pathOrgZ keeps the first node's original depth so repeated depth changes do not add up.
	/// </summary>
	private static Vector3[] _path;
	private static float _pathOrgZ;

	private bool _hasStarted;

	
	private void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		_hasStarted = true;
		
		if (_path == null)
		{
			_path = iTweenPath.GetPath("Preloader Car Object");
			_pathOrgZ = _path[0].z;
		}

		transform.position = _path[0];
		Vector3 locAngles = transform.localEulerAngles;
		locAngles.z = -20f;
		transform.localEulerAngles = locAngles;

		transform.localScale = Vector3.zero;
	}

	public void Animate(float delay = 0)
	{
		Start();

		RandomisePathDepth();

		gameObject.SetActive(true);
		
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("path", _path, "movetopath", false,
		                                      "time", ANIM_SPEED, "delay", delay, "easetype", iTween.EaseType.easeInOutQuad,
		                                      "oncomplete", "AnimateComplete", "oncompletetarget", gameObject));
		// From the start of the move, the object grows over 0.8 s after 1 s and rotates to 0 by
		// 2.5 s. StartHalfwayAnimation then rotates it on to 20 and shrinks it from 3.5 s to 4.1
		// s, before the move ends at 5 s.
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one,  "time", 0.8f, "delay", delay + 1f, "easetype", iTween.EaseType.easeOutElastic));

		Vector3 locAngles = transform.localEulerAngles;
		locAngles.z = -20;
		transform.localEulerAngles = locAngles;
		
		iTween.RotateTo(gameObject, iTween.Hash("z", 0, "time", 2.5f, "delay", delay, "islocal", true, "easetype", iTween.EaseType.easeInQuad,
		                                       "oncomplete", "StartHalfwayAnimation", "oncompletetarget", gameObject));
	}

	private void StartHalfwayAnimation()
	{
		iTween.RotateTo(gameObject, iTween.Hash("z", 20, "time", 2.5f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero,  "time", 0.6f, "delay", 1f, "easetype", iTween.EaseType.easeOutQuad));
	}
	
	private void AnimateComplete()
	{
		gameObject.SetActive(false);
	}

	private void RandomisePathDepth()
	{
		float pathDepth = _pathOrgZ + 5f;
		// Range(0, 101) has 101 outcomes, 50 of them below 50, so the -5 depth is picked slightly
		// less than half the time; the shared array is rewritten in place for all instances.
		if (Random.Range(0, 101) < 50)
		{
			pathDepth = _pathOrgZ - 5f;
		}

		for (int i = _path.Length, ilen = 0; i > ilen; i--)
		{
			Vector3 pathPos = _path[i - 1];
			pathPos.z = pathDepth;
			_path[i - 1] = pathPos;
		}
	}
}
