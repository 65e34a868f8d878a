/*
 * Drives the preloader car along two iTweenPath paths. AnimateToCenter moves it in along "Car Path
 * In" while levelling it from a 20 degree tilt, and AnimateToEnd sends it out along "Car Path Out"
 * while tilting it to -20. Throughout, the body and wheels bob at random heights in a tween loop
 * that repeats itself.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
	private Transform _body;
	private Transform _wheelFront;
	private Transform _wheelBack;

	private Vector3[] _pathIn;
	private Vector3[] _pathOut;

	private bool _hasStarted;

	
	/// <summary>
	/// The guard lets AnimateToCenter run this before Unity does; AnimateToEnd relies on it having
	/// run, since it fills _pathOut.
	/// </summary>
	private void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		_hasStarted = true;


		_body = transform.Find("Body");
		_wheelFront = transform.Find("Wheel Front");
		_wheelBack = transform.Find("Wheel Back");
		
		_pathIn = iTweenPath.GetPath("Car Path In");
		_pathOut = iTweenPath.GetPath("Car Path Out");
		
		transform.position = _pathIn[0];
	}

	public void AnimateToCenter()
	{
		Start();
		
		float speed = 2f;
		AnimateBody();
		
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("path", _pathIn, "movetopath", false, "time", speed, "easetype", iTween.EaseType.easeInQuad));
		
		Vector3 locAngles = transform.localEulerAngles;
		locAngles.z = 20;
		transform.localEulerAngles = locAngles;
		iTween.RotateTo(gameObject, iTween.Hash("z", 0, "time", speed, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
	}

	public void AnimateToEnd()
	{
		float speed = 2f;
		
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("path", _pathOut, "movetopath", false, "time", speed, "easetype", iTween.EaseType.easeInQuad));
		iTween.RotateTo(gameObject, iTween.Hash("z", -20, "time", speed - 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
	}

	private void AnimateBody()
	{
		// The integer Range overloads exclude the maximum, so the body moves to a local y of -3 to
		// 7 and a z rotation of -1 to 1. Because oncomplete calls this method again, the bobbing
		// keeps going.
		float yDest = Random.Range(-3, 8);
		float speed = Random.Range(0.1f, 0.3f);

		iTween.MoveTo(_body.gameObject, iTween.Hash("y", yDest, "time", speed,
		                                       "islocal", true, "easetype", iTween.EaseType.linear,
		                                       "oncomplete", "AnimateBody", "oncompletetarget", gameObject));
		iTween.RotateTo(_body.gameObject, iTween.Hash("z", Random.Range(-1, 2), "time", speed, "islocal", true, "easetype", iTween.EaseType.linear));

		AnimateWheel(_wheelFront, yDest, speed);
		AnimateWheel(_wheelBack, yDest, speed);
	}

	private void AnimateWheel(Transform wheel, float y, float speed)
	{
		y = Random.Range(-2, -6);
		iTween.MoveTo(wheel.gameObject, iTween.Hash("y", y, "time", speed, "islocal", true, "easetype", iTween.EaseType.linear));
	}
}
