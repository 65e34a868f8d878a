using UnityEngine;

public class NewsCloseButton : MonoBehaviour
{
	private void Start()
	{
		if (!this._hasStarted)
		{
			this._hasStarted = true;
		}
		this._bg = base.transform.FindChild("Background").GetComponent<tk2dSprite>();
		this._cross = base.transform.FindChild("Cross").GetComponent<tk2dSprite>();
		this._bg.color = this.bgNormalColour;
		base.gameObject.SetActive(true);
	}

	private void OnEnable()
	{
		if (this._hasStarted && this._isHighlighted)
		{
			this.OnHover(UICamera.IsHighlighted(base.gameObject));
		}
	}

	private void OnDisable()
	{
		if (this._hasStarted)
		{
			iTween.Stop(this._bg.gameObject);
			iTween.Stop(this._cross.gameObject);
		}
	}

	private void OnPress(bool isPressed)
	{
		if (!base.enabled)
		{
			return;
		}
		if (!this._hasStarted)
		{
			this.Start();
		}
		float num = 0.1f;
		string value = "prs";
		iTween.Stop(this._bg.gameObject);
		iTween.Stop(this._cross.gameObject);
		if (isPressed)
		{
			iTween.ValueTo(this._bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				this._bg.color,
				"to",
				this.bgPressedColour,
				"name",
				value,
				"time",
				num,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				base.gameObject
			}));
			iTween.ValueTo(this._cross.gameObject, iTween.Hash(new object[]
			{
				"from",
				this._cross.color,
				"to",
				this.crossPressedColour,
				"name",
				value,
				"time",
				num,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"CrossColourUpdate",
				"onupdatetarget",
				base.gameObject
			}));
		}
		else
		{
			iTween.ValueTo(this._bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				this._bg.color,
				"to",
				this.bgNormalColour,
				"name",
				value,
				"time",
				num,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				base.gameObject
			}));
			iTween.ValueTo(this._cross.gameObject, iTween.Hash(new object[]
			{
				"from",
				this._cross.color,
				"to",
				new Color(1f, 1f, 1f, 1f),
				"name",
				value,
				"time",
				num,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"CrossColourUpdate",
				"onupdatetarget",
				base.gameObject
			}));
		}
	}

	private void OnHover(bool isOver)
	{
		if (!base.enabled)
		{
			return;
		}
		if (!this._hasStarted)
		{
			this.Start();
		}
		float time = 0.3f;
		string value = "hvr";
		iTween.Stop(this._bg.gameObject);
		if (isOver)
		{
			iTween.ValueTo(this._bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				this._bg.color,
				"to",
				this.bgHoverColour,
				"name",
				value,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				base.gameObject
			}));
		}
		else
		{
			time = 0.5f;
			iTween.ValueTo(this._bg.gameObject, iTween.Hash(new object[]
			{
				"from",
				this._bg.color,
				"to",
				this.bgNormalColour,
				"name",
				value,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"BgColourUpdate",
				"onupdatetarget",
				base.gameObject
			}));
		}
		this._isHighlighted = isOver;
	}

	private void BgColourUpdate(Color colour)
	{
		colour.a = this._bg.color.a;
		tk2dExtender.SetSpriteColour(this._bg, colour);
	}

	private void CrossColourUpdate(Color colour)
	{
		colour.a = this._cross.color.a;
		tk2dExtender.SetSpriteColour(this._cross, colour);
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
