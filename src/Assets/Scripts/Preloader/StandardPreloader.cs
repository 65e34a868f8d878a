/*
 * Standard loading screen that adds an Animation child, which grows in with elastic easing
 * alongside the title and shrinks away as hiding begins.
 */
using UnityEngine;

public class StandardPreloader : PreloaderGraphics
{
	private Transform _anim;


	protected override void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		base.Start();

		_anim = transform.Find("Animation");
		_anim.localScale = Vector3.zero;
	}

	public override void ShowPreloader()
	{
		base.ShowPreloader();
		
		iTween.ScaleTo(_anim.gameObject, iTween.Hash("scale", Vector3.one, "time", showSpeed, "delay", showDelay, "easetype", iTween.EaseType.easeOutElastic));
	}

	public override void HidePreloader(float delay = 0)
	{
		// The delay argument is ignored, so hiding always starts at once, with the shrink taking
		// 0.4 s.
		base.HidePreloader(0f);
		
		iTween.ScaleTo(_anim.gameObject, iTween.Hash("scale", Vector3.zero, "time", hideSpeed, "delay", hideDelay, "easetype", iTween.EaseType.easeOutQuad));
	}
}
