/*
 * Switches a building's night lights: window lights per level under 'Level 1' to 'Level 3', and
 * streetlights under 'Streetlights'. Lights show only while GameManager.isPlaying is false. Update
 * reacts to each change of that flag: it hides lights and stops blink coroutines when play starts,
 * and shows them and rerolls the streetlights when play stops. UpdateLevelAndState picks the level
 * group and stores the state, which decides how many streetlights InitStreetLights turns off or
 * sets blinking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingLights : MonoBehaviour {
	Transform _level1;
	Transform _level2;
	Transform _level3;
	Transform _street;
	
	int _currentLevel = -1;
	string _currentState;
	Transform _currentLevelLights;
	
	bool _isPlaying;
	
	List<Transform> _buildingLights;
	List<Transform> _streetlights;
	
	void Awake() {
		_level1 = transform.FindChild("Level 1");
		_level2 = transform.FindChild("Level 2");
		_level3 = transform.FindChild("Level 3");

		_buildingLights = new List<Transform>();
		_buildingLights.Add(_level1);
		_buildingLights.Add(_level2);
		_buildingLights.Add(_level3);
		
		_street = transform.FindChild("Streetlights");
		
		_streetlights = new List<Transform>();
		// Streetlights are collected two levels deep: groups under 'Streetlights', then each light
		// inside a group.
		foreach (Transform street in _street) {
			foreach (Transform light in street) {
				_streetlights.Add(light);
			}
		}
	}
	
	void Update() {
		// Acts only on a change of the flag, not every frame.
		if (MonoSingleton<GameManager>.instance.isPlaying == _isPlaying) return;
		
		_isPlaying = MonoSingleton<GameManager>.instance.isPlaying;
		
		if (_isPlaying) {
			if (_currentLevelLights)	_currentLevelLights.gameObject.SetActive(false); 
			_street.gameObject.SetActive(false);
			
			StopAllCoroutines();
		} else {
			if (_currentLevelLights)	_currentLevelLights.gameObject.SetActive(true); 
			_street.gameObject.SetActive(true);
			
			InitStreetLights();
		}
	}
	
	/// <summary>
	/// Hides every level group and shows the chosen one only in night mode. A repeated level, or
	/// one outside 1 to 3, keeps the previous group. The state takes effect at the next
	/// InitStreetLights.
	/// </summary>
	public void UpdateLevelAndState(int level, string state)  {
		if (_currentLevel == level) {
			
		} else if (level ==  1) {
			_currentLevelLights = _level1;
		} else if (level ==  2) {
			_currentLevelLights = _level2;
		} else if (level ==  3) {
			_currentLevelLights = _level3;
		}
		
		int numBuildingLights = _buildingLights.Count;
		for (int i = 0; i < numBuildingLights; i++) {
			Transform thisLevel = _buildingLights[i];
			thisLevel.gameObject.SetActive(false);
		}
		
		// only turn on the building lights when nightmode
		if (!_isPlaying) {
			_currentLevelLights.gameObject.SetActive(true);
		}
		
		_currentLevel = level;
		_currentState = state;
	}
	
	void InitStreetLights() {
		// Works on a copy so each light removed after being picked cannot be picked twice.
		List<Transform> lights = new List<Transform>(_streetlights);
		int numLights = lights.Count;
		for (int i = 0; i < numLights; i++) {
			lights[i].gameObject.SetActive(true);
		}
		
		// STATE DETERMINES WHICH LIGTHS WILL BE SWITCHED OFF. AND BLINKING
		if (_currentState == BuildingConfig.STATE_SHINY) {
			// do nothing
		} else if (_currentState == BuildingConfig.STATE_NORMAL) {
			// Example: 10 lights give offCount 3, so 1 or 2 turn off; the blink pass gives
			// round(0.25) + 1 = 1, so Random.Range(0, 1) starts no blinkers.
			int offCount = Mathf.RoundToInt(numLights*0.2f) + 1;
			if (offCount < 1) offCount = 1;
			int n = Random.Range(1, offCount);
			for (int i = 0; i < n; i++) {
				int rndIndex = Random.Range(0, lights.Count);
				Transform light = lights[rndIndex];
				light.gameObject.SetActive(false);
				lights.RemoveAt(rndIndex);
			}
			
			offCount = Mathf.RoundToInt(numLights*0.025f) + 1;
			if (offCount < 1) offCount = 1;
			n = Random.Range(0, offCount);
			for (int i = 0; i < n; i++) {
				int rndIndex = Random.Range(0, lights.Count);
				Transform light = lights[rndIndex];
				light.gameObject.SetActive(false);
				StartCoroutine("Blink", light);
				lights.RemoveAt(rndIndex);
			}
		} else if (_currentState == BuildingConfig.STATE_RUNDOWN) {
			// Example: 20 lights turn off 1 to 10, then round(1) + 1 = 2 gives 0 or 1 blinking
			// light.
			int n = Random.Range(1, Mathf.RoundToInt(numLights*0.5f) + 1);
			for (int i = 0; i < n; i++) {
				int rndIndex = Random.Range(0, lights.Count);
				Transform light = lights[rndIndex];
				light.gameObject.SetActive(false);
				lights.RemoveAt(rndIndex);
			}
			
			n = Random.Range(0, Mathf.RoundToInt(numLights*0.05f) + 1);
			for (int i = 0; i < n; i++) {
				int rndIndex = Random.Range(0, lights.Count);
				Transform light = lights[rndIndex];
				light.gameObject.SetActive(false);
				StartCoroutine("Blink", light);
				lights.RemoveAt(rndIndex);
			}
		}
	}
	
	/// <summary>
	/// Toggles one light forever: an off light waits 0.05 to 0.2 seconds before turning on, and a
	/// lit one waits 0.1 to 1.2 seconds before turning off. It restarts itself by name, so
	/// StopAllCoroutines in Update ends it.
	/// </summary>
	IEnumerator Blink(Transform light) {
		float wait = Random.Range(0.05f, 0.2f);
		if (light.gameObject.activeSelf)	wait = Random.Range(0.1f, 1.2f);
		
		yield return new WaitForSeconds(wait);
		
		if (light.gameObject.activeSelf) 	light.gameObject.SetActive(false);
		else 								light.gameObject.SetActive(true);
		StartCoroutine("Blink", light);
	}
}
