/*
 * Drives a needle gauge between player and opponent. Start caches the child parts, tints the two
 * backgrounds from the settings colours, hides the optional "Disabled" overlay and centres the
 * arrow. UpdateOpinionPole turns a fraction into a target angle. AnimateArrow rotates toward that
 * angle with random jitter, duration and delay, and calls itself again on each tween's completion,
 * so the needle keeps wobbling around the target.
 */
using UnityEngine;

public class OpinionPole : MonoBehaviour
{
	private Transform _arrow;
	private tk2dSprite _arrowSprite;
	private tk2dSprite _bgYou;
	private tk2dSprite _bgOpponent;
	private Transform _disabled;
	
	public Color arrowDisabledColour;
	
	/// <summary>
	/// The target is fraction * 320 but is clamped to ±80, so any fraction of 0.25 or more in size
	/// (0.25 * 320 = 80) pins the needle to one side.
	/// </summary>
	public int MAX_ROTATION = 320; //Completely to one side (real)
	public int MAX_ROTATION_TO_SHOW = 80; //Visually showing that side (visual)
	public float rotationRandomness = 5;
	
	/// <summary>
	/// Lets UpdateOpinionPole run Start early without it running twice when Unity calls it later.
	/// </summary>
	protected bool _hasStarted;
	private float _currentRotation;
	
	protected virtual void Start()
	{
		if(_hasStarted)
		{
			return;
		}
		_hasStarted = true;
		
		_arrow = transform.FindChild("Arrow");
		_arrowSprite = _arrow.FindChild("Sprite").GetComponent<tk2dSprite>();
		_bgYou = transform.FindChild("Background Player").GetComponent<tk2dSprite>();
		_bgOpponent = transform.FindChild("Background Opponent").GetComponent<tk2dSprite>();
		_disabled = transform.FindChild("Disabled");
		
		_bgYou.color = MonoSingleton<SettingsManager>.instance.playerLightColour;
		_bgOpponent.color = MonoSingleton<SettingsManager>.instance.opponentLightColour;
		// The "Disabled" child is optional; Unity's null check skips it when absent.
		if(_disabled)
		{
			_disabled.gameObject.SetActive(false);
		}
		
		Vector3 eulerAngles = _arrow.eulerAngles;
		eulerAngles.z = 0; //Center arrow z
		_arrow.eulerAngles = eulerAngles;
	}
	
	public virtual void UpdateOpinionPole(float perc)
	{
		if(!_hasStarted)
		{
			Start();
		}
		// The sign flip sends a positive fraction to a negative z angle; e.g. 0.1 gives a target
		// of -32.
		perc *= -1; //Reverse if for some reason
		_currentRotation = perc * MAX_ROTATION;
		AnimateArrow();
	}
	
	public void SetEnabled(bool isEnabled)
	{
		if(_disabled)
		{
			_disabled.gameObject.SetActive(!isEnabled);
		}
		if(isEnabled)
		{
			_arrowSprite.color = new Color(1, 1, 1, 1);
		}
		else
		{
			_arrowSprite.color = arrowDisabledColour;
		}
	}
	
	private void AnimateArrow()
	{
		float animationTime = Random.Range(0.2f, 0.6f);
		float animationDelay = Random.Range(0f, 0.4f);
		
		// Jitter is picked again on every loop, so the needle wanders within ±5 of the target and
		// is clamped only after jitter is added.
		float rotation = _currentRotation + Random.Range(-rotationRandomness, rotationRandomness);
		if(rotation > MAX_ROTATION_TO_SHOW)
		{
			rotation = MAX_ROTATION_TO_SHOW;
		}
		else if(rotation < -MAX_ROTATION_TO_SHOW)
		{
			rotation = -MAX_ROTATION_TO_SHOW;
		}
		
		// Stopping first makes a new target replace the running wobble right away.
		iTween.Stop(_arrow.gameObject);
		// The callback points back at this method, so the loop never ends; UpdateOpinionPole only
		// changes the angle it circles.
		iTween.RotateTo(_arrow.gameObject, iTween.Hash(
			"z", rotation,
			"time", animationTime,
			"delay", animationDelay,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "AnimateArrow",
			"oncompletetarget", gameObject
		));
	}
}
