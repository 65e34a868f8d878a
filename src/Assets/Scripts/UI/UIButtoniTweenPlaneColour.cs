/*
 * Records the material's first colour as the normal one. Every change in TweenColour first stops
 * any running iTween on this object, then tweens or sets the new colour.
 */
using UnityEngine;

// A button plane that tweens its material colour on hover; disabled, it takes the disabled colour and leaves hovers alone.
public class UIButtoniTweenPlaneColour : MonoBehaviour 
{
	public Color hoverColour;
	public Color disabledColour;

	private Color _normalColour;
	private bool _hasStarted;

	private void Start()
	{
		// Enable and Disable call Start themselves, so the normal colour is recorded even before
		// Unity's own Start runs. The flag stops a later call from taking a hover or disabled
		// colour as normal.
		if(_hasStarted)
			return;

		_hasStarted = true;
		_normalColour = GetComponent<Renderer>().material.color;
	}

	private void OnHover(bool isOver)
	{
		if(enabled)
			TweenColour(isOver ? hoverColour : _normalColour, true);
	}

	public void Enable(bool isAnimating = true)
	{
		Start();
		enabled = true;
		TweenColour(_normalColour, isAnimating);
	}

	public void Disable(bool isAnimating = true)
	{
		Start();
		enabled = false;
		TweenColour(disabledColour, isAnimating);
	}

	private void TweenColour(Color colour, bool isAnimating)
	{
		// Stopping first keeps an earlier colour tween from fighting the new colour.
		iTween.Stop(gameObject);

		if(isAnimating)
			iTween.ColorTo(gameObject, iTween.Hash("color", colour, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
		else
			GetComponent<Renderer>().material.color = colour;
	}
}
