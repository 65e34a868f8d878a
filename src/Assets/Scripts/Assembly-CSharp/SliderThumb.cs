/*
 * Moves a slider thumb along X or Y within ±_bound of its parent's origin and turns that position
 * into a 0–1 fraction for the parent Slider. Each drag event moves the thumb and updates the
 * Slider. Releasing soon after a drag starts an iTween glide whose frames keep reporting the
 * fraction through TweenStopUpdate. Along X the fraction grows from -_bound to +_bound, and along
 * Y from +_bound down to -_bound.
 */
using UnityEngine;

public class SliderThumb : MonoBehaviour
{
	public Transform boundsObject;
	private Slider _target;
	
	public enum Direction
	{
		X,
		Y
	}
	
	public Direction direction;
	public bool isRemovingThumbBounds;
	
	private bool _hasStarted;
	private bool _isFlipped;
	/// <summary>
	/// Half the travel length in local units, from the bounds object's scale or, at scale 1, from
	/// its BoxCollider size.
	/// </summary>
	private float _bound;
	private Vector3 _targetPos;
	
	/// <summary>
	/// Cleared 0.2 s after the last drag event, so a release after a pause doesn't glide.
	/// </summary>
	private Vector2 _lastDelta = Vector2.zero;
	
	public bool isFlipped {
		get { return _isFlipped; }
		set { _isFlipped = value; }
	}
	
	private void Start()
	{
		_target = transform.parent.GetComponent<Slider>();
		
		if (direction == Direction.X) {
			_bound = boundsObject.localScale.x * 0.5f;
			
			// BoundsObject is a BoxCollider, so default size is 1
			if (boundsObject.localScale.x == 1 && boundsObject.GetComponent<Collider>() is BoxCollider) {
				BoxCollider collider = (BoxCollider)boundsObject.GetComponent<Collider>();
				_bound = collider.size.x * 0.5f;
			}
		} else {
			_bound = boundsObject.localScale.z * 0.5f;
			
			// BoundsObject is a BoxCollider, so default size is 1
			if (boundsObject.localScale.z == 1 && boundsObject.GetComponent<Collider>() is BoxCollider) {
				BoxCollider collider = (BoxCollider)boundsObject.GetComponent<Collider>();
				// Along Y the scale test uses z, but the collider's y size is used.
				_bound = collider.size.y * 0.5f;
			}
			
			// Remove thum bounds
			if (isRemovingThumbBounds) {
				// Shrinks travel by half the thumb's own z scale.
				_bound -= transform.localScale.z * 0.5f;
			}
		}
		
		_hasStarted = true;
	}
	
	public void SetupStartPos(float perc)
	{
		if (!_hasStarted) {
			Start();
		}
		
		_targetPos = transform.localPosition;
		
		// With _bound 100, perc 0.25 puts the thumb at x -50 or at y 50.
		if (direction == Direction.X) {
			// Left to right, 0 to 100%
			_targetPos.x = (perc * _bound * 2) - _bound;
		} else {
			// Top to bottom, 100% to 0
			_targetPos.y = _bound - (perc * _bound * 2);
		}
		
		transform.localPosition = _targetPos;
	}
	
	public void TriggerPress(bool isPressed)
	{
		OnPress(isPressed);
	}
	
	public void TriggerDrag(Vector2 delta)
	{
		OnDrag(delta);
	}
	
	private void OnPress(bool isPressed)
	{
		if (isPressed) {
			iTween.Stop(gameObject);
			
			CancelInvoke("ResetDelta");
			_lastDelta = Vector2.zero;
			
			_targetPos = transform.localPosition;
		} else {
			CancelInvoke("ResetDelta");
			
			// A release whose last movement was under 1 unit ends without a glide.
			if (direction == Direction.X && Mathf.Abs(_lastDelta.x) >= 1f) {
				float x = CalculateNewX(transform.localPosition.x + _lastDelta.x, false);
				float distance = x - transform.localPosition.x;
				// Glide time is 0.3 s per 50 units, capped at 0.8 s: 100 units take 0.6 s, and 200
				// units would take 1.2 s but are capped.
				float time = 0.3f * (Mathf.Abs(distance) / 50f);
				if (time > 0.8f) {
					time = 0.8f;
				}
				
				iTween.Stop(gameObject);
				iTween.MoveTo(gameObject, iTween.Hash("x", x, "time", time, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "TweenStopUpdate", "onupdatetarget", gameObject));
			} else if (direction == Direction.Y && Mathf.Abs(_lastDelta.y) >= 1f) {
				float y = transform.localPosition.y;
				// Along Y the glide covers five times the last delta, with no time cap.
				float distance = _lastDelta.y * 5f;
				
				if (_isFlipped) {
					y -= distance;
				} else {
					y += distance;
				}
				
				y = CalculateNewY(y, false);
				
				float totalDistance = y - transform.localPosition.y;
				float time = 0.3f * (Mathf.Abs(totalDistance) / 50f);
				
				iTween.Stop(gameObject);
				iTween.MoveTo(gameObject, iTween.Hash("y", y, "time", time, "islocal", true, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "TweenStopUpdate", "onupdatetarget", gameObject));
			}
		}
	}
	
	/// <summary>
	/// Runs on every glide frame; clamps the position and sends the fraction through UpdatePerc,
	/// which also fires the Slider's callback.
	/// </summary>
	private void TweenStopUpdate()
	{
		if (direction == Direction.X) {
			float x = transform.localPosition.x;
			
			if (x > _bound) {
				x = _bound;
			} else if (x < -_bound) {
				x = -_bound;
			}
			
			float newX = x + _bound;
			float perc = newX / (_bound * 2);
			_target.UpdatePerc(perc);
		} else if (direction == Direction.Y) {
			float y = transform.localPosition.y;
			
			if (y > _bound) {
				y = _bound;
			} else if (y < -_bound) {
				y = -_bound;
			}
			
			float newY = y + _bound;
			float perc = (_bound * 2 - newY) / (_bound * 2);
			_target.UpdatePerc(perc);
		}
	}
	
	private void OnDrag(Vector2 delta)
	{
		_lastDelta = delta;
		CancelInvoke("ResetDelta");
		Invoke("ResetDelta", 0.2f);
		
		if (direction == Direction.X && delta.x != 0) {
			// X follows the pointer: the mouse ray is extended by the bounds object's local z, and
			// CalculateNewX makes that world x relative to the parent.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 point = ray.origin + ray.direction * boundsObject.localPosition.z;
			_targetPos.x = CalculateNewX(point.x);
			transform.localPosition = _targetPos;
		} else if (direction == Direction.Y && delta.y != 0) {
			// Y moves by the raw delta from the last target, inverted when flipped.
			float y = _targetPos.y;
			
			if (_isFlipped) {
				y -= _lastDelta.y;
			} else {
				y += _lastDelta.y;
			}
			
			_targetPos.y = CalculateNewY(y);
			transform.localPosition = _targetPos;
		}
	}
	
	/// <summary>
	/// Clamps x to ±_bound, converts it to a fraction, lets the Slider cap it and converts back:
	/// with _bound 100 and max 60, x 80 gives 0.9, capped to 0.6, returned as x 20.
	/// </summary>
	private float CalculateNewX(float x, bool isUpdatingPos = true)
	{
		if (isUpdatingPos) {
			x -= transform.parent.position.x;
		}
		
		if (x > _bound) {
			x = _bound;
		} else if (x < -_bound) {
			x = -_bound;
		}
		
		float newX = x + _bound;
		float perc = newX / (_bound * 2);
		
		// If updating position, this'll adjust the percent and set currentPerc
		float adjustedPerc = 0f;
		// UpdatePerc also resizes the progress bar and fires the callback; GetMaxPerc only caps
		// and records currentPerc, as used for glide targets.
		if (isUpdatingPos) {
			adjustedPerc = _target.UpdatePerc(perc);
		} else {
			adjustedPerc = _target.GetMaxPerc(perc);
		}
		
		float finalX = (adjustedPerc * _bound * 2) - _bound;
		
		return finalX;
	}
	
	private float CalculateNewY(float y, bool isUpdatingPos = true)
	{
		if (y > _bound) {
			y = _bound;
		} else if (y < -_bound) {
			y = -_bound;
		}
		
		float newY = y + _bound;
		// Y runs the other way: with _bound 100, y 100 gives 0 and y -100 gives 1.
		float perc = (_bound * 2 - newY) / (_bound * 2);
		
		// If updating position, this'll adjust the percent and set currentPerc
		float adjustedPerc = 0f;
		if (isUpdatingPos) {
			adjustedPerc = _target.UpdatePerc(perc);
		} else {
			adjustedPerc = _target.GetMaxPerc(perc);
		}
		
		float finalY = _bound - (adjustedPerc * _bound * 2);
		
		return finalY;
	}
	
	private void ResetDelta()
	{
		_lastDelta = Vector2.zero;
	}
}
