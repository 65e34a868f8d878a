/*
 * Base for loading-screen graphics. It fades a Background sprite and a Title text mesh in to their
 * scene alpha and back out with iTween, reports the end of the fade-in through
 * OnShowPreloaderComplete, and deactivates itself after the fade-out. Start runs lazily and is
 * also called from the public methods, and subclasses read the show and hide timings that the base
 * methods set.
 */
using UnityEngine;

public class PreloaderGraphics : MonoBehaviour
{
	public delegate void ShowPreloaderCompleteDelegate();

	public const float FADE_OUT_TIME = 0.8f;
	public const float FADE_OUT_DELAY_TIME = 0.4f;
	
	protected tk2dSprite _bg;
	protected tk2dTextMesh _titleText;
	
	public ShowPreloaderCompleteDelegate OnShowPreloaderComplete;
	
	// animations
	protected bool _hasStarted;
	
	/// <summary>
	/// This is the alpha each element had in the scene, recorded in Start before being set to 0,
	/// and used as the fade-in target.
	/// </summary>
	protected float _bgDestAlpha;
	protected float _titleDestAlpha;
	protected string _titlePrefix;

	/// <summary>
	/// These are set by ShowPreloader and HidePreloader, so an overriding subclass must call base
	/// first to read the current values.
	/// </summary>
	protected float showSpeed;
	protected float showDelay;
	protected float hideSpeed;
	protected float hideDelay;


	protected virtual void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		_hasStarted = true;
		
		_bg = transform.Find("Background").GetComponent<tk2dSprite>();
		Color col = _bg.color;
		_bgDestAlpha = col.a;
		col.a = 0f;
		_bg.color = col;

		_titleText = transform.Find("Title").GetComponent<tk2dTextMesh>();
		col = _titleText.color;
		_titleDestAlpha = col.a;
		col.a = 0f;
		_titleText.color = col;

		GUITextFromXML guiText = _titleText.GetComponent<GUITextFromXML>();
		// The title text as looked up by "<pathID>.<valueID>"; UpdateTitle cycles dots after it.
		_titlePrefix = MonoSingleton<GuiTextManager>.instance.GetValue(guiText.pathID + "." + guiText.valueID);
	}
	
	public void UpdateTitle()
	{
		Start();
		
		// Example with a seven-letter prefix: lengths 8, 9 and 10 are kept, but 11 exceeds 7 + 3,
		// so the title cycles through zero to three dots, and maxChars grows to fit.
		string text = _titleText.text + ".";
		if (text.Length > _titlePrefix.Length + 3)
		{
			text = _titlePrefix;
		}

		_titleText.text = text;
		_titleText.maxChars = text.Length;
	}

	public virtual void ShowPreloader()
	{
		Start();
		gameObject.SetActive(true);
		
		showSpeed = 1f;
		showDelay = 0f;
		
		// The background fades from its current alpha over 1 s; the title then starts at 0.5 s and
		// takes 0.8 s, and the end of its fade fires ShowPreloaderComplete.
		iTween.ValueTo(_bg.gameObject, iTween.Hash("from", _bg.color.a, "to", _bgDestAlpha, "time", showSpeed, "delay", showDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "BackgroundAlphaUpdate", "onupdatetarget", gameObject));

		showSpeed = FADE_OUT_TIME;
		showDelay += FADE_OUT_DELAY_TIME + 0.1f;
		iTween.ValueTo(_titleText.gameObject, iTween.Hash("from", _titleText.color.a, "to", _titleDestAlpha, "time", showSpeed, "delay", showDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "TextAlphaUpdate", "onupdatetarget", gameObject,
		                                            "oncomplete", "ShowPreloaderComplete", "oncompletetarget", gameObject));
	}

	public virtual void HidePreloader(float delay = 0)
	{
		hideSpeed = FADE_OUT_DELAY_TIME;
		hideDelay = delay;
		iTween.ValueTo(_titleText.gameObject, iTween.Hash("from", _titleText.color.a, "to", 0, "time", hideSpeed, "delay", hideDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "TextAlphaUpdate", "onupdatetarget", gameObject));
		// The background starts 0.4 s after the title, just as the title's fade ends, and on
		// completion it deactivates the whole object.
		iTween.ValueTo(_bg.gameObject, iTween.Hash("from", _bg.color.a, "to", 0, "time", FADE_OUT_TIME, "delay", hideDelay + FADE_OUT_DELAY_TIME,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "BackgroundAlphaUpdate", "onupdatetarget", gameObject,
		                                            "oncomplete", "HidePreloaderComplete", "oncompletetarget", gameObject));
	}

	private void TextAlphaUpdate(float value)
	{
		tk2dExtender.SetTextMeshAlpha(_titleText, value);
	}

	private void BackgroundAlphaUpdate(float value)
	{
		tk2dExtender.SetSpriteAlpha(_bg, value);
	}

	private void AlphaUpdate(tk2dSprite target)
	{
		tk2dExtender.SetSpriteAlpha(target, target.GetComponent<Renderer>().material.color.a);
	}
	
	private void AlphaUpdate(tk2dTextMesh target)
	{
		tk2dExtender.SetTextMeshAlpha(target, target.GetComponent<Renderer>().material.color.a);
	}

	private void ShowPreloaderComplete()
	{
		if (OnShowPreloaderComplete != null)
		{
			OnShowPreloaderComplete();
		}
	}

	private void HidePreloaderComplete()
	{
		gameObject.SetActive(false);
	}
}
