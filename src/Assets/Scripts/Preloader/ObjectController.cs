/*
 * Launches the preloader's ObjectAnimation children one at a time, in shuffled order and at random
 * intervals, until stopped; all children start inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectController : MonoBehaviour
{
	private ObjectAnimation[] _objects;

	private List<int> _indexes = new List<int>();
	
	private bool _hasStarted;
	private bool _isStopping;

	
	private void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		_hasStarted = true;
		
		_objects = transform.GetComponentsInChildren<ObjectAnimation>();
		foreach (ObjectAnimation obj in _objects)
		{
			obj.gameObject.SetActive(false);
		}
	}

	public void StartAnimation()
	{
		Start();
		_isStopping = false;
		StartObjectAnimation();
	}

	public void StopAnimation()
	{
		_isStopping = true;
		CancelInvoke();
	}

	private void StartObjectAnimation()
	{
		if (_isStopping)
		{
			return;
		}

		if (_indexes.Count == 0)
		{
			// The order list is refilled only when it runs out, and a chosen object that is still
			// moving is skipped for that turn.
			_indexes = Development.Random.UniqueRandomList(0, _objects.Length - 1);
		}

		int index = _indexes[0];
		_indexes.RemoveAt(0);
		
		ObjectAnimation obj = _objects[index];
		if (!obj.gameObject.activeSelf)
		{
			obj.Animate(0f);
		}

		float wait = ObjectAnimation.ANIM_SPEED;
		// The next launch comes in 0.75 to 2 s, which is ANIM_SPEED 5 times 0.15 and times 0.4;
		// StopAnimation cancels it, and _isStopping blocks it as well.
		Invoke("StartObjectAnimation", Random.Range(wait * 0.15f, wait * 0.4f));
	}
}
