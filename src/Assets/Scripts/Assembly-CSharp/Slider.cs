/*
 * Holds a slider's value as a fraction from 0 to 1, with currentPerc keeping it as a percentage,
 * and shows it by scaling the Progress child against the Background. SliderThumb calls UpdatePerc
 * while dragging, and press and drag events on the slider itself are forwarded to the thumb.
 */
using System;
using UnityEngine;

public class Slider : MonoBehaviour
{
	private Transform _progress;
	private Transform _bg;
	private SliderThumb _thumb;
	
	[Range(0f, 100f)]
	public float startPercent = 100f;
	
	public float currentPerc;
	
	public GameObject callbackTarget;
	public string callbackFunction;
	
	protected bool _hasStarted;
	private float _maxPerc = 100f;
	
	
	virtual public void Start()
	{
		if (_hasStarted) {
			return;
		}
		_hasStarted = true;
		
		// Get Components
		_bg = transform.FindChild("Background");
		_progress = transform.FindChild("Progress");
		_thumb = transform.FindChild("Thumb").GetComponent<SliderThumb>();
	}
	
	virtual public void Setup(float maxPerc = 100, bool isFlipped = false)
	{
		Start();
		_maxPerc = maxPerc;
		_thumb.isFlipped = isFlipped;
		
		if (startPercent > _maxPerc) {
			startPercent = _maxPerc;
		}
		
		// startPercent is a percentage: with maxPerc 60 a value of 100 is clamped to 60 and passed
		// as 0.6.
		UpdatePerc(startPercent * 0.01f, true);
	}
	
	public void Reset()
	{
		UpdatePerc(0f, true);
	}
	
	virtual public float UpdatePerc(float perc, bool isSetup = false)
	{
		Start();
		
		perc = GetMaxPerc(perc);
		
		// Update Progress
		if (_progress != null) {
			Vector3 scale = _progress.localScale;
			scale.x = _bg.localScale.x * perc;
			_progress.localScale = scale;
		}
		
		// Setup and Reset place the thumb without the callback; other updates send perc to
		// callbackFunction.
		if (isSetup) {
			_thumb.SetupStartPos(perc);
		} else if (callbackTarget != null && callbackFunction != null) {
			callbackTarget.SendMessage(callbackFunction, perc, SendMessageOptions.DontRequireReceiver);
		}
		
		return perc;
	}
	
	public float GetMaxPerc(float perc)
	{
		currentPerc = perc * 100;
		
		// Check max percent
		if (currentPerc > 100f) {
			currentPerc = 100f;
		}
		
		// With _maxPerc 60, perc 0.8 gives currentPerc 80, clamped to 60 and returned as 0.6.
		if (currentPerc > _maxPerc) {
			currentPerc = _maxPerc;
			perc = currentPerc / 100f;
		}
		
		return perc;
	}
	
	private void OnPress(bool isPressed)
	{
		_thumb.TriggerPress(isPressed);
	}
	
	private void OnDrag(Vector2 delta)
	{
		_thumb.TriggerDrag(delta);
	}
}
