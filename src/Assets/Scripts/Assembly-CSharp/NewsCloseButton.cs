/*
 * Tweens the colours of a close button's background and cross sprites in response to hover and
 * press messages. Each tween reports through BgColourUpdate or CrossColourUpdate, and those keep
 * the sprite's current alpha. Tweens are stopped when the object is disabled.
 */
using UnityEngine;

public class NewsCloseButton : MonoBehaviour
{
	private void Start()
	{
		if (!_hasStarted)
		{
			_hasStarted = true;
		}
		_bg = transform.FindChild("Background").GetComponent<tk2dSprite>();
		_cross = transform.FindChild("Cross").GetComponent<tk2dSprite>();
		_bg.color = bgNormalColour;
		gameObject.SetActive(true);
	}

	private void OnEnable()
	{
		// After re-enabling while it was highlighted, asks UICamera whether the pointer is still
		// over the button, so the hover colour matches.
		if (_hasStarted && _isHighlighted)
		{
			OnHover(UICamera.IsHighlighted(gameObject));
		}
	}

	private void OnDisable()
	{
		if (_hasStarted)
		{
			iTween.Stop(_bg.gameObject);
			iTween.Stop(_cross.gameObject);
		}
	}

	private void OnPress(bool isPressed)
	{
		if (!enabled)
		{
			return;
		}
		if (!_hasStarted)
		{
			Start();
		}
		float time = 0.1f;
		string tweenName = "prs";
		// Stops running tweens on both sprites first, so a press tween never runs alongside an
		// earlier hover or press tween.
		iTween.Stop(_bg.gameObject);
		iTween.Stop(_cross.gameObject);
		if (isPressed)
		{
			iTween.ValueTo(_bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				_bg.color,
				"to",
				bgPressedColour,
				"name",
				tweenName,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				gameObject
			}));
			iTween.ValueTo(_cross.gameObject, iTween.Hash(new object[]
			{
				"from",
				_cross.color,
				"to",
				crossPressedColour,
				"name",
				tweenName,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"CrossColourUpdate",
				"onupdatetarget",
				gameObject
			}));
		}
		else
		{
			iTween.ValueTo(_bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				_bg.color,
				"to",
				bgNormalColour,
				"name",
				tweenName,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				gameObject
			}));
			// On release the cross goes back to opaque white, not to a configured colour.
			iTween.ValueTo(_cross.gameObject, iTween.Hash(new object[]
			{
				"from",
				_cross.color,
				"to",
				new Color(1f, 1f, 1f, 1f),
				"name",
				tweenName,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"CrossColourUpdate",
				"onupdatetarget",
				gameObject
			}));
		}
	}

	private void OnHover(bool isOver)
	{
		if (!enabled)
		{
			return;
		}
		if (!_hasStarted)
		{
			Start();
		}
		float time = 0.3f;
		string tweenName = "hvr";
		// Hover only touches the background, so only its tween is stopped.
		iTween.Stop(_bg.gameObject);
		if (isOver)
		{
			iTween.ValueTo(_bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				_bg.color,
				"to",
				bgHoverColour,
				"name",
				tweenName,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				gameObject
			}));
		}
		else
		{
			// Leaving the button fades back more slowly (0.5 s) than the 0.3 s fade in.
			time = 0.5f;
			iTween.ValueTo(_bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				_bg.color,
				"to",
				bgNormalColour,
				"name",
				tweenName,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				gameObject
			}));
		}
		_isHighlighted = isOver;
	}

	private void BgColourUpdate(Color colour)
	{
		// Keeps the sprite's own alpha, so the tweens change only the RGB channels.
		colour.a = _bg.color.a;
		tk2dExtender.SetSpriteColour(_bg, colour);
	}

	private void CrossColourUpdate(Color colour)
	{
		colour.a = _cross.color.a;
		tk2dExtender.SetSpriteColour(_cross, colour);
	}

	private tk2dSprite _bg;

	private tk2dSprite _cross;

	public Color bgHoverColour;

	public Color bgNormalColour;

	public Color bgPressedColour;

	public Color crossPressedColour;

	private bool _hasStarted;

	private bool _isHighlighted;
}
