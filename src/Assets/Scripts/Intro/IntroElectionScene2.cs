/*
 * Plays one intro cutscene: Start makes the fader fully opaque and deactivates the object until
 * StartScene is called. StartScene fades the fader out over 0.8 s, records the hand's and paper's
 * starting pose, starts a sound and begins a two-step hand-and-paper animation that restarts
 * itself through iTween oncomplete callbacks. When the fade-in ends, the fader waits 1 s and fades
 * back to opaque over 1 s. Then this scene is deactivated and the sibling "Scene 3 - Town Hall" is
 * started.
 */
using UnityEngine;

public class IntroElectionScene2 : MonoBehaviour
{
	private tk2dSprite _fader;
	/// <summary>
	/// The fade-out delay is _totalTime - 1.5 = 1 s, so the scene runs about 0.8 + 1 + 1 = 2.8 s
	/// from StartScene.
	/// </summary>
	private float _totalTime = 2.5f; //Onscreen
	private float _handOrgPosX;
	private float _handOrgPosY;
	private float _handOrgRotZ;
	private float _paperOrgPosX;
	private float _paperOrgPosY;
	private float _paperOrgRotZ;
	
	void Start()
	{
		_fader = transform.Find("Fader").GetComponent<tk2dSprite>();
		Color colour = _fader.color;
		colour.a = 1;
		_fader.color = colour;
		// The fader is already opaque when StartScene reactivates the object, so the first frame
		// shown is covered.
		gameObject.SetActive(false);
	}
	
	//Start the scene animation
	public void StartScene()
	{
		gameObject.SetActive(true);
		
		//Fade the scene in
		iTween.ValueTo(_fader.gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time", 0.8f,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "FaderAlphaUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "SceneFadeInComplete",
			"oncompletetarget", gameObject
		));
		
		//Get the original values to animate
		Transform hand = transform.Find("Hand");
		// The recorded pose is what StartHandAnimation snaps back to before each repeat.
		_handOrgPosX = hand.localPosition.x;
		_handOrgPosY = hand.localPosition.y;
		_handOrgRotZ = hand.localEulerAngles.z;
		Transform paper = transform.Find("Paper");
		_paperOrgPosX = paper.localPosition.x;
		_paperOrgPosY = paper.localPosition.y;
		_paperOrgRotZ = paper.localEulerAngles.z;
		
		//Play sound
		MonoSingleton<SoundEffectsController>.instance.Play("Environment/Cutscene", 1, -1f);
		
		//Animate
		StartHandAnimation();
	}
	
	//Step 1 of animation
	private void StartHandAnimation(float delay = 0)
	{
		/*HAND*/
		//Reset
		Transform hand = transform.Find("Hand");
		// Resetting rotation and position before every repeat makes each loop start from the same
		// pose, not from wherever step 2 left the hand.
		Vector3 eulers = hand.localEulerAngles;
		eulers.z = _handOrgRotZ;
		hand.localPosition = new Vector3(_handOrgPosX, _handOrgPosY, hand.localPosition.z);
		hand.localEulerAngles = eulers;
		//Animate
		iTween.MoveTo(hand.gameObject, iTween.Hash(
			"x", 15.5f,
			"y", 2,
			"time", 0.35f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad
		));
		iTween.RotateTo(hand.gameObject, iTween.Hash(
			"z", 3,
			"time", 0.35f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad
		));
		
		/*PAPER*/
		//Reset
		Transform paper = transform.Find("Paper");
		eulers = paper.localEulerAngles;
		eulers.z = _paperOrgRotZ;
		paper.localPosition = new Vector3(_paperOrgPosX, _paperOrgPosY, paper.localPosition.z);
		paper.localEulerAngles = eulers;
		//Animate
		iTween.MoveTo(paper.gameObject, iTween.Hash(
			"x", -40.5f,
			"y", 278,
			"time", 0.35f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad
		));
		// Only this tween carries the callback; all four step-1 tweens share the 0.35 s time and
		// delay, so they end together.
		iTween.RotateTo(paper.gameObject, iTween.Hash(
			"z", 4,
			"time", 0.35f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "StartHandAnimationComplete",
			"oncompletetarget", gameObject
		));
	}
	private void StartHandAnimationComplete()
	{
		Step2HandAnimation();
	}
	
	//Step 2
	private void Step2HandAnimation()
	{
		/*HAND*/
		Transform hand = transform.Find("Hand");
		// The hand's 0.35 s move carries the callback; the paper's 0.1 s move has already finished
		// by then.
		iTween.MoveTo(hand.gameObject, iTween.Hash(
			"x", 563,
			"y", 134,
			"time", 0.35f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "Step2HandAnimationComplete",
			"oncompletetarget", gameObject
		));
		
		/*PAPER*/
		Transform paper = transform.Find("Paper");
		iTween.MoveTo(paper.gameObject, iTween.Hash(
			"x", -4,
			"y", -71,
			"time", 0.1f,
			"easetype", iTween.EaseType.easeOutQuad
		));
	}
	private void Step2HandAnimationComplete()
	{
		// Restarts step 1 after a 0.2 s pause; nothing in this class ends the hand loop, which
		// keeps repeating while the scene is active.
		StartHandAnimation(0.2f);
	}
	
	//Update the faders alpha value
	private void FaderAlphaUpdate(float value)
	{
		_fader.SetSpriteAlpha(value);
	}
	
	//Fade scene out here
	private void SceneFadeInComplete()
	{
		// Starts from the fader's current alpha, which is 0 after the fade-in, and waits 1 s
		// before darkening.
		iTween.ValueTo(_fader.gameObject, iTween.Hash(
			"from", _fader.color.a,
			"to", 1,
			"time", 1,
			"delay", _totalTime - 1.5f, //Make sure it's !!!over!!! the 1 second
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "FaderAlphaUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "SceneFadeOutComplete",
			"oncompletetarget", gameObject
		));
	}
	
	//Continue to scene 3
	private void SceneFadeOutComplete()
	{
		gameObject.SetActive(false);
		
		//Start scene 3
		IntroElectionScene3 nextScene = transform.parent.Find("Scene 3 - Town Hall").GetComponent<IntroElectionScene3>();
		nextScene.StartScene();
	}
}
