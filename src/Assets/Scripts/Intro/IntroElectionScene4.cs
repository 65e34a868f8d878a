/*
 * Plays the last intro cutscene and then loads the City scene. StartScene zooms the background to
 * 1.5x and moves it over 3 s, slides and turns the two doors apart over 1.2 s, and fades the scene
 * in over 0.8 s. When the doors finish, the sibling door camera is deactivated. After the fade-in,
 * a MoveTo with no target values serves only for its delay and callback, and its end loads City
 * through SimplePreloader.
 */
using UnityEngine;

public class IntroElectionScene4 : MonoBehaviour
{
	private tk2dSprite _fader;
	private Camera _doorCamera;
	/// <summary>
	/// Drives every timing: a 3 s zoom, 3 * 0.4 = 1.2 s door tweens, and a 1.5 s wait before the
	/// final 1 s tween.
	/// </summary>
	private float _totalTime = 3; //Onscreen
	private float _handOrgPosX;
	private float _handOrgPosY;
	private float _handOrgRotZ;
	private float _paperOrgPosX;
	private float _paperOrgPosY;
	private float _paperOrgRotZ;
	
	void Start()
	{
		//Setup
		_fader = transform.Find("Fader").GetComponent<tk2dSprite>();
		Color colour = _fader.color;
		colour.a = 1;
		_fader.color = colour;
		
		//Gender
		string mayor = "Office_Mayor-Female";
		if(MonoSingleton<SettingsManager>.instance.chosenGender == GENDER.MALE)
		{
			mayor = "Office_Mayor-Male";
		}
		tk2dSprite sprite = transform.Find("Background/Mayor").GetComponent<tk2dSprite>();
		sprite.SetSprite(mayor);
		
		// Looked up in Start while the object is still active; the sibling "Door Camera" must
		// exist.
		_doorCamera = transform.parent.Find("Door Camera").GetComponent<Camera>();
		
		//End
		gameObject.SetActive(false);
	}
	
	//Start the scene animation
	public void StartScene()
	{
		gameObject.SetActive(true);
		
		//Zoom in for 3 seconds
		Transform background = transform.Find("Background");
		iTween.ScaleTo(background.gameObject, iTween.Hash(
			"scale", new Vector3(1.5f, 1.5f, 1.5f),
			"time", _totalTime,
			"easetype", iTween.EaseType.easeOutQuad
		));
		iTween.MoveTo(background.gameObject, iTween.Hash(
			"y", 125,
			"time", _totalTime,
			"easetype", iTween.EaseType.easeOutQuad
		));
		
		//Animate doors
		Transform doorRight = transform.Find("Door Right");
		iTween.MoveTo(doorRight.gameObject, iTween.Hash(
			"x", 2150,
			"time", _totalTime * 0.4f,
			"easetype", iTween.EaseType.easeInQuad
		));
		// Only the right door's rotation carries the callback; all four door tweens share 1.2 s
		// and no delay, so they end together.
		iTween.RotateTo(doorRight.gameObject, iTween.Hash(
			"y", -30,
			"time", _totalTime * 0.4f,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "DoorOpenComplete",
			"oncompletetarget", gameObject
		));
		Transform doorLeft = transform.Find("Door Left");
		iTween.MoveTo(doorLeft.gameObject, iTween.Hash(
			"x", -2150,
			"time", _totalTime * 0.4f,
			"easetype", iTween.EaseType.easeInQuad
		));
		iTween.RotateTo(doorLeft.gameObject, iTween.Hash(
			"y", 30,
			"time", _totalTime * 0.4f,
			"easetype", iTween.EaseType.easeInQuad
		));
		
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
	}
	
	//Update the faders alpha value
	private void FaderAlphaUpdate(float value)
	{
		_fader.SetSpriteAlpha(value);
	}
	//Hide the door camera after we're behind the door
	private void DoorOpenComplete()
	{
		_doorCamera.gameObject.SetActive(false);
	}
	
	//Start to the game!
	private void SceneFadeInComplete()
	{
		// Nothing is animated here; City loads 1.5 + 1 = 2.5 s after the fade-in, about 3.3 s
		// after StartScene, once the 3 s zoom has ended.
		iTween.MoveTo(_fader.gameObject, iTween.Hash(
			"time", 1,
			"delay", _totalTime - 1.5f, //Make sure it's !!!over!!! the 1 second
			"oncomplete", "SceneFadeOutComplete",
			"oncompletetarget", gameObject
		));
	}
	private void SceneFadeOutComplete()
	{
		SimplePreloader.LoadScene("City");
	}
}
