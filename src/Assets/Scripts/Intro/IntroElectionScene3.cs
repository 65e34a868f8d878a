/*
 * Plays the next intro cutscene with the same fade pattern but no hand animation. Start makes the
 * fader opaque, picks the mayor sprite by the chosen gender and deactivates the object. StartScene
 * fades in over 0.8 s, SceneFadeInComplete waits 1 s and fades back to opaque over 1 s, and
 * SceneFadeOutComplete deactivates this scene and starts the sibling "Scene 4 - Office".
 */
using UnityEngine;

public class IntroElectionScene3 : MonoBehaviour
{
	private tk2dSprite _fader;
	private float _totalTime = 2.5f; //Onscreen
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
		string mayor = "Town-Hall_Mayor-Female";
		if(MonoSingleton<SettingsManager>.instance.chosenGender == GENDER.MALE)
		{
			mayor = "Town-Hall_Mayor-Male";
		}
		tk2dSprite sprite = transform.Find("Mayor").GetComponent<tk2dSprite>();
		sprite.SetSprite(mayor);
		
		//End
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
	}
	
	//Update the faders alpha value
	private void FaderAlphaUpdate(float value)
	{
		_fader.SetSpriteAlpha(value);
	}
	
	//Fade scene out here
	private void SceneFadeInComplete()
	{
		// Delay is _totalTime - 1.5 = 1 s, so the scene is fully visible for about 1 s.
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
	
	//Continue to scene 4
	private void SceneFadeOutComplete()
	{
		gameObject.SetActive(false);
		
		//Start scene 4
		IntroElectionScene4 nextScene = transform.parent.Find("Scene 4 - Office").GetComponent<IntroElectionScene4>();
		nextScene.StartScene();
	}
}
