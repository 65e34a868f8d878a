using UnityEngine;

// Token: 0x0200010E RID: 270
public class NewsCloseButton : MonoBehaviour
{
	// Token: 0x0600081E RID: 2078 RVA: 0x000633F4 File Offset: 0x000615F4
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

	// Token: 0x0600081F RID: 2079 RVA: 0x0006345E File Offset: 0x0006165E
	private void OnEnable()
	{
		if (this._hasStarted && this._isHighlighted)
		{
			this.OnHover(UICamera.IsHighlighted(base.gameObject));
		}
	}

	// Token: 0x06000820 RID: 2080 RVA: 0x0006348D File Offset: 0x0006168D
	private void OnDisable()
	{
		if (this._hasStarted)
		{
			iTween.Stop(this._bg.gameObject);
			iTween.Stop(this._cross.gameObject);
		}
	}

	// Token: 0x06000821 RID: 2081 RVA: 0x000634BC File Offset: 0x000616BC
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

	// Token: 0x06000822 RID: 2082 RVA: 0x000637F0 File Offset: 0x000619F0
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

	// Token: 0x06000823 RID: 2083 RVA: 0x00063A3B File Offset: 0x00061C3B
	private void BgColourUpdate(Color colour)
	{
		colour.a = this._bg.color.a;
		tk2dExtender.SetSpriteColour(this._bg, colour);
	}

	// Token: 0x06000824 RID: 2084 RVA: 0x00063A5E File Offset: 0x00061C5E
	private void CrossColourUpdate(Color colour)
	{
		colour.a = this._cross.color.a;
		tk2dExtender.SetSpriteColour(this._cross, colour);
	}

	// Token: 0x06000825 RID: 2085 RVA: 0x00063A81 File Offset: 0x00061C81
	public NewsCloseButton()
	{
	}

	// Token: 0x040009B1 RID: 2481
	private tk2dSprite _bg;

	// Token: 0x040009B2 RID: 2482
	private tk2dSprite _cross;

	// Token: 0x040009B3 RID: 2483
	public Color bgHoverColour;

	// Token: 0x040009B4 RID: 2484
	public Color bgNormalColour;

	// Token: 0x040009B5 RID: 2485
	public Color bgPressedColour;

	// Token: 0x040009B6 RID: 2486
	public Color crossPressedColour;

	// Token: 0x040009B7 RID: 2487
	private bool _hasStarted;

	// Token: 0x040009B8 RID: 2488
	private bool _isHighlighted;
}
