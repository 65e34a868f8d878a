/*
 * Plays the first intro scene as iTween animations started together in Start: the background
 * scales to full size over four seconds while four silhouettes slide horizontally with staggered
 * delays. A fader sprite's alpha is tweened to 1 in the last half second. When that fade finishes,
 * SceneFadeComplete deactivates this scene and starts the sibling scene 2 component.
 */
using UnityEngine;

public class IntroElectionScene1 : MonoBehaviour
{
	private tk2dSprite _fader;
	/// <summary>
	/// Scene length in seconds; the fade is timed to end at delay + _totalTime.
	/// </summary>
	private float _totalTime = 4f;
	
	// Use this for initialization
	void Start ()
	{
		float delay = 0f;
		
		// Background
		var background = transform.Find("Background");
		iTween.ScaleTo(background.gameObject, iTween.Hash("scale", Vector3.one, "time", _totalTime, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));
		
		// Fade Out
		_fader = transform.Find("Fader").GetComponent<tk2dSprite>();
		// Starts at 4 - 0.5 = 3.5 s and lasts 0.5 s, so the fade completes at 4 s.
		iTween.ValueTo(_fader.gameObject, iTween.Hash("from", _fader.color.a, "to", 1, "time", 0.5f, "delay", (delay + _totalTime) - 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "FaderAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "SceneFadeComplete", "oncompletetarget", gameObject));
		
		// Silhouette 1
		var sil1 = transform.Find("Silhouette 1");
		iTween.MoveTo(sil1.gameObject, iTween.Hash("x", 400, "time", _totalTime, "delay", delay, "easetype", iTween.EaseType.easeInQuad));
		
		// Silhouette 2
		delay += 0.5f;
		var sil2 = transform.Find("Silhouette 2");
		// Starts at 0.5 s and runs 3 s, ending at 3.5 s; Silhouette2Complete then moves it to x 50
		// in another 0.5 s, finishing as the fade does.
		iTween.MoveTo(sil2.gameObject, iTween.Hash("x", -200, "time", _totalTime - 1f, "delay", delay, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "Silhouette2Complete", "oncompletetarget", gameObject));
		
		
		// Silhouette 3
		delay += 0.6f;
		var sil3 = transform.Find("Silhouette 3");
		// Delay is now 0.5 + 0.6 = 1.1 s, so this 3.2 s move ends at 4.3 s.
		iTween.MoveTo(sil3.gameObject, iTween.Hash("x", -200, "time", _totalTime - 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInQuad));
		
		// Silhouette 4
		delay += 0.2f;
		var sil4 = transform.Find("Silhouette 4");
		// Delay is now 1.3 s, so this 3.2 s move ends at 4.5 s, after the fade completes at 4 s.
		iTween.MoveTo(sil4.gameObject, iTween.Hash("x", -450, "time", _totalTime - 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInQuad));
	}
	
	void Silhouette2Complete()
	{
		var sil2 = transform.Find("Silhouette 2");
		iTween.MoveTo(sil2.gameObject, iTween.Hash("x", 50, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
	}
	
	void Silhouette3Complete()
	{
		var sil3 = transform.Find("Silhouette 3");
		iTween.MoveTo(sil3.gameObject, iTween.Hash("x", -150, "time", 0.5f, "easetype", iTween.EaseType.linear));
	}
	
	void Silhouette4Complete()
	{
		var sil4 = transform.Find("Silhouette 4");
		iTween.MoveTo(sil4.gameObject, iTween.Hash("x", -350, "time", 0.5f, "easetype", iTween.EaseType.linear));
	}
	
	/// <summary>
	/// Pushes each tweened alpha value onto the fader sprite.
	/// </summary>
	void FaderAlphaUpdate(float value)
	{
		_fader.SetSpriteAlpha(value);
	}
	
	void SceneFadeComplete()
	{
		gameObject.SetActive(false);
		// Scene 2 is found by name as a child of this scene's parent.
		var scene = transform.parent.Find("Scene 2 - Urne").GetComponent<IntroElectionScene2>();
		scene.StartScene();
	}
}
