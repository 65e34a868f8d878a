/*
 * Keeps this object's left or bottom edge on a container's edge while its local scale changes, by
 * shifting its local position. Start records the container's local position and scale and may then
 * destroy the container. Update repositions whenever the scale differs from the last one applied.
 */
using UnityEngine;

public class DynamicAnchor : MonoBehaviour 
{
	public enum AnchorPoints //3D panel .. does not support corner positioning
	{
		Bottom = 4,
		Left = 6
	}
	
	public AnchorPoints AnchorPoint = AnchorPoints.Left;
	
	public Transform container;
	public bool isDestroyingContainer;

	//Panel specific
	public bool isRotatedPlane = true;

	private bool _hasStarted;
	private Vector3 _currentScale, _contPosition, _contScale;

	private void Start()
	{
		if(_hasStarted)
			return;

		_hasStarted = true;

		if(!container)
		{
			D.Err("DynamicAnchor cannot reposition an object without the 'container' being set.");
			return;
		}

		_contPosition = container.localPosition;
		_contScale = container.localScale;

		if(isDestroyingContainer)
		{
			Destroy(container.gameObject);
			container = null;
		}

		Position();
	}
	
	private void Update()
	{
		// Once the container is destroyed or unset, automatic repositioning stops and only
		// explicit Position calls apply.
		if(!container)
			return;

		if(_currentScale != transform.localScale)
		{
			Position();
		}
	}
	
	public void Position()
	{
		if(!_hasStarted)
			Start();

		_currentScale = transform.localScale;
		float ratio;

		if(AnchorPoint == AnchorPoints.Left)
		{
			ratio = _currentScale.x / _contScale.x;
			Vector3 pos = transform.localPosition;
			// Example: a container at x 0 with scale 10 and an object of scale 4 give a ratio of
			// 0.4, so x = -3 and the object's left edge sits at -5, like the container's.
			pos.x = _contPosition.x - (_contScale.x * (1 - ratio) * 0.5f);
			transform.localPosition = pos;
		}
		else if(AnchorPoint == AnchorPoints.Bottom) //3rd panel x,z rotation
		{
			float containerSize = _contScale.y;
			ratio = _currentScale.y / containerSize;
			if(isRotatedPlane)
			{
				containerSize = _contScale.z;
				ratio = _currentScale.z / containerSize;
			}
			Vector3 pos = transform.localPosition;
			pos.y = _contPosition.y - (containerSize * (1 - ratio) * 0.5f);
			transform.localPosition = pos;
		}
	}
}
