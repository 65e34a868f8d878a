/*
 * Draws one bar of a budget graph and the value bubble shown when the bar is hovered. Setup sizes
 * and places the child "Bar" from a fraction of a 250-unit full height, then either greys it out
 * (no value) or places a SimpleTextBubble above it and fits the BoxCollider to it. Animate shrinks
 * the bar to a 14-unit stub, and iTween's oncomplete calls AnimateDownComplete, which grows it to
 * the new fraction; AnimateComplete then rebuilds the bubble and collider. The callbacks read the
 * fraction, value and money flag that Animate stored beforehand.
 */
using UnityEngine;
using System.Collections.Generic;

public class BudgetGraphBar : MonoBehaviour
{
	/// <summary>
	/// Bar length at a fraction of 1; both Setup and the up-animation scale the bar's local z by
	/// fraction times this.
	/// </summary>
	private const int BAR_MAX_HEIGHT = 250;
	private const int BAR_BASE_Y = 0; //0 = center
	/// <summary>
	/// Fractions below this are raised to it, so a bar is never shorter than 0.056 * 250 = 14
	/// units, the same length the down-animation shrinks to.
	/// </summary>
	private const float BAR_MIN_SIZE_PERC = 0.056f; //Min-clamp the size
	
	private const string POPULATION_FORMAT = "{0:0,0}";
	
	/// <summary>
	/// Setup appends on every call, so a bar that is set up twice is listed twice.
	/// </summary>
	public static List<BudgetGraphBar> currentBars = new List<BudgetGraphBar>();
	private SimpleTextBubble _bubble;
	private Transform _bar;
	private BoxCollider _collider;
	
	public Color activeColor;
	public Color inactiveColor;
	
	private bool _hasStarted;
	private float _currentPerc;
	private int _currentValue;
	private bool _currentIsMoney;

	
	private void Start()
	{
		// Setup may run Start before Unity does; the flag stops the later Unity call from
		// repeating the lookups and hiding the bubble again.
		if(_hasStarted)
		{
			return;
		}
		_hasStarted = true;
		_bar = transform.Find("Bar");
		_bubble = transform.Find("Text Bubble").GetComponent<SimpleTextBubble>();
		_bubble.Hide();
		Vector3 localPos = _bubble.transform.localPosition;
		localPos.z = -20;
		_bubble.transform.localPosition = localPos;
		_collider = GetComponent<BoxCollider>();
	}
	
	/// <summary>
	/// A value of -1 means the bar has no value: it is coloured inactiveColor, its collider is
	/// switched off and no bubble text is built.
	/// </summary>
	public void Setup(float perc, int value = -1, bool isMoney = true)
	{
		if(!_hasStarted)
		{
			Start();
		}
		currentBars.Add(this);
		
		//Minimum size
		if(perc < BAR_MIN_SIZE_PERC)
		{
			perc = BAR_MIN_SIZE_PERC;
		}
		
		//Size and position
		float sizeZ = perc * BAR_MAX_HEIGHT;
		// Shifting the centre down by half the missing length keeps the lower end fixed at -125:
		// at 0.5 the length is 125 and the centre is -62.5; at 1 the length is 250 and the centre
		// is 0.
		float z = -BAR_MAX_HEIGHT * (1 - perc) * 0.5f;
		Vector3 localScale = _bar.transform.localScale;
		localScale.z = sizeZ;
		_bar.transform.localScale = localScale;
		Vector3 localPos = _bar.transform.localPosition;
		localPos.y = z;
		_bar.transform.localPosition = localPos;
		
		//Set all data
		_currentPerc = perc;
		_currentValue = value;
		_currentIsMoney = isMoney;
		
		//Special for bars with no value
		if(value == -1)
		{
			_bar.GetComponent<Renderer>().material.color = inactiveColor;
			_collider.enabled = false;	
		}
		else
		{
			SetupBubble();
			SetupCollider();
		}
	}
	
	public void Animate(float perc, int value, bool isMoney, float delay = 0)
	{
		//Minimum size
		if(perc < BAR_MIN_SIZE_PERC)
		{
			perc = BAR_MIN_SIZE_PERC;
		}
		
		//Animate down
		float downScaleZ = 14;
		
		//Speed (calculate the max required time when speed is constant)
		Vector3 currentScale = _bar.transform.localScale;
		// Duration grows with the distance to travel, with a full 250-unit change taking 0.6 s;
		// shrinking from 125 to 14 gives 111 / 250 * 0.6 ≈ 0.27 s.
		float scalePerc = Mathf.Abs(currentScale.z - downScaleZ) / BAR_MAX_HEIGHT;
		float animationTime = 0.6f * scalePerc;
		
		// Cancels any tween still running on the bar, so a new Animate during an earlier one
		// starts from the current scale.
		iTween.Stop(_bar.gameObject);
		iTween.ScaleTo(_bar.gameObject, iTween.Hash(
			"name", "scale",
			"z", downScaleZ,
			"time", animationTime,
			"delay", delay,
			"easetype", iTween.EaseType.easeInOutQuad
		));
		// -118 is the centre of a 14-unit bar: -250 * (1 - 0.056) * 0.5. Only this tween carries
		// the callback; both tweens share time and delay, so they end together.
		iTween.MoveTo(_bar.gameObject, iTween.Hash(
			"name", "position",
			"y", -118f,
			"time", animationTime,
			"delay", delay,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "AnimateDownComplete",
			"oncompletetarget", gameObject
		));
		// Hover and bubble stay off while the bar moves; AnimateComplete turns them back on.
		_collider.enabled = false;
		_bubble.Close(0f);
		
		//Set all data
		_currentPerc = perc;
		_currentValue = value;
		_currentIsMoney = isMoney;
	}
	
	private void AnimateDownComplete()
	{
		float delay = 0.05f;
		
		//Animate up
		Vector3 currentScale = _bar.transform.localScale;
		float newScaleZ = _currentPerc * BAR_MAX_HEIGHT;
		
		//Speed (calculate the max required time when speed is constant)
		float scalePerc = Mathf.Abs(currentScale.z - newScaleZ) / BAR_MAX_HEIGHT;
		float animationTime = 0.6f * scalePerc;
		
		iTween.Stop(_bar.gameObject);
		iTween.ScaleTo(_bar.gameObject, iTween.Hash(
			"name", "scale",
			"z", newScaleZ,
			"time", animationTime,
			"delay", delay,
			"easetype", iTween.EaseType.easeInOutQuad
		));
		// Same centre formula as Setup, so an animated bar ends at the same place as one set
		// directly.
		iTween.MoveTo(_bar.gameObject, iTween.Hash(
			"name", "position",
			"y", BAR_BASE_Y - BAR_MAX_HEIGHT * (1 - _currentPerc) * 0.5f,
			"time", animationTime,
			"delay", delay,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "AnimateComplete",
			"oncompletetarget", gameObject
		));
	}
	private void AnimateComplete()
	{
		SetupBubble();
		SetupCollider();
	}

	private void SetupBubble()
	{
		float z = _bar.localPosition.y;
		float scaleZ = _bar.localScale.z;
		
		Vector3 pos = _bubble.transform.localPosition;
		// Puts the bubble near the bar's top (centre plus half length), lowered by 6.7 and by 5
		// units per full fraction; at fraction 1 this gives 0 + 125 - 6.7 - 5 = 113.3.
		pos.y = z + scaleZ*0.5f - 6.7f - 5 * _currentPerc;
		_bubble.transform.localPosition = pos;
		
		if(_currentIsMoney)
		{
			_bubble.Setup(MoneyManager.MoneyToString(_currentValue), 9);
		}
		else
		{
			_bubble.Setup(IntegerToString(_currentValue), 9);
		}
	}
	/// <summary>
	/// Fits the collider to the bar's current length and centre, so it must run after the bar has
	/// its final scale and position.
	/// </summary>
	private void SetupCollider()
	{
		float z = _bar.localPosition.y;
		float scaleZ = _bar.localScale.z;
		
		Vector3 size = _collider.size;
		size.y = scaleZ;
		_collider.size = size;
		Vector3 center = _collider.center;
		center.y = z;
		_collider.center = center;
		
		_bar.GetComponent<Renderer>().material.color = activeColor;
		_collider.enabled = true;
	}
	
	/// <summary>
	/// Zero returns "0" directly, because the "0,0" pattern would give "00". Other values get group
	/// separators, and commas become spaces, e.g. 1234567 becomes "1 234 567" where the culture
	/// groups with commas. Values below 10 are rewritten as the plain number plus a space, e.g. "5
	/// ", because the pattern would pad them to "05".
	/// </summary>
	public static string IntegerToString(int value)
	{
		string str = "0";
		if(value != 0)
		{
			str = string.Format(POPULATION_FORMAT, value);
			str = str.Replace(",", " ");
			if(value < 10)
			{
				str = value.ToString() + " ";
			}
		}
		return str;
	}
	
	/// <summary>
	/// True plays the hover sound and opens the bubble after 0.6 s; false closes it at once. Both
	/// calls return early if the bubble is already in that state.
	/// </summary>
	public void OnHover(bool isOver)
	{
		if(isOver)
		{
			MonoSingleton<SoundEffectsController>.instance.Play("Effects/Mouse_over");
		}
		
		//Pop bubble
		if(isOver)
		{
			_bubble.Open(0.6f);
		}
		else
		{
			_bubble.Close(0f);
		}
	}
}
