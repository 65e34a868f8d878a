/*
 * Car-themed loading screen built on PreloaderGraphics. On top of the base background and title
 * fades, it fades two horizon sprites in and out, drives the Car child in and out, and starts or
 * stops the ObjectController's passing objects.
 */
using UnityEngine;

public class CarPreloader : PreloaderGraphics
{
	private tk2dSprite _horisonLeft;
	private tk2dSprite _horisonRight;

	private Car _car;

	private ObjectController _objectController;

	
	/// <summary>
	/// The early return keeps the horizon and child lookups to one run; base.Start is what sets
	/// _hasStarted.
	/// </summary>
	protected override void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		base.Start();
		
		_horisonLeft = transform.Find("Horison Left").GetComponent<tk2dSprite>();
		_horisonRight = transform.Find("Horison Right").GetComponent<tk2dSprite>();

		_horisonLeft.color = new Color(1f, 1f, 1f, 0f);
		_horisonRight.color = new Color(1f, 1f, 1f, 0f);
		
		_car = transform.Find("Car").GetComponent<Car>();

		_objectController = transform.Find("Objects").GetComponent<ObjectController>();
	}

	public override void ShowPreloader()
	{
		base.ShowPreloader();
		// The base leaves showDelay at 0.5, the title's delay, so the horizons begin fading in at
		// 1.0 s and take showSpeed, 0.8 s.
		showDelay += 0.5f;
		
		iTween.ValueTo(_horisonLeft.gameObject, iTween.Hash("from", _horisonLeft.color.a, "to", 1, "time", showSpeed, "delay", showDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "HorisonLeftAlphaUpdate", "onupdatetarget", gameObject));
		iTween.ValueTo(_horisonRight.gameObject, iTween.Hash("from", _horisonRight.color.a, "to", 1, "time", showSpeed, "delay", showDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "HorisonRightAlphaUpdate", "onupdatetarget", gameObject));
		
		_car.AnimateToCenter();
		_objectController.StartAnimation();
	}

	/// <summary>
	/// The delay argument is ignored and 4 s is always passed. Base sets hideSpeed to 0.4 and
	/// hideDelay to 4 first, so the horizons fade with the title, while the car's 2 s exit and the
	/// object stop begin at once.
	/// </summary>
	public override void HidePreloader(float delay = 0)
	{
		_car.AnimateToEnd();
		_objectController.StopAnimation();
		base.HidePreloader(4f);
		
		iTween.ValueTo(_horisonLeft.gameObject, iTween.Hash("from", _horisonLeft.color.a, "to", 0, "time", hideSpeed, "delay", hideDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "HorisonLeftAlphaUpdate", "onupdatetarget", gameObject));
		iTween.ValueTo(_horisonRight.gameObject, iTween.Hash("from", _horisonRight.color.a, "to", 0, "time", hideSpeed, "delay", hideDelay,
		                                            "easetype", iTween.EaseType.easeOutQuad,
		                                            "onupdate", "HorisonRightAlphaUpdate", "onupdatetarget", gameObject));
	}

	private void HorisonLeftAlphaUpdate(float value)
	{
		tk2dExtender.SetSpriteAlpha(_horisonLeft, value);
	}

	private void HorisonRightAlphaUpdate(float value)
	{
		tk2dExtender.SetSpriteAlpha(_horisonRight, value);
	}
}
