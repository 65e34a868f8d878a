/*
 * Animates a sprite through the levels and states of a list of building ids, as an endless
 * slideshow. Start picks a random id, level 1 or 2 (the int Random.Range excludes 3), the rundown
 * state and a delay of 3 to 6 seconds; UpdateTexture shows '<id>_level_<level>_<state>' and
 * schedules UpdateState with Invoke.
 */
using UnityEngine;

public class BuildingCycle : MonoBehaviour {
	public string[] buildingIDs;
	public float updateSpeed		= 1f;
	
	tk2dSprite _currentSprite;
	int _currentBuildingIdIndex;
	string _spriteBaseName;
	
	int _currentLevel;
	string _currentState;
	
	void Start() {
		_currentSprite = GetComponent<tk2dSprite>();
		
		_currentBuildingIdIndex = Random.Range(0, buildingIDs.Length);
		_spriteBaseName = buildingIDs[_currentBuildingIdIndex];
		
		_currentLevel = Random.Range(1, 3);
		_currentState = BuildingConfig.STATE_RUNDOWN;
		updateSpeed = Random.Range(3, 7);
		
		UpdateTexture();
	}
	
	/// <summary>
	/// Goes rundown, normal, shiny; after shiny the level rises, and past LEVEL_MAX it resets to 1
	/// and moves to the next id, wrapping to the first.
	/// </summary>
	void UpdateState() {
		if (_currentState == BuildingConfig.STATE_RUNDOWN) 		_currentState = BuildingConfig.STATE_NORMAL;
		else if (_currentState == BuildingConfig.STATE_NORMAL) 	_currentState = BuildingConfig.STATE_SHINY;
		else if (_currentState == BuildingConfig.STATE_SHINY) {
			_currentState = BuildingConfig.STATE_RUNDOWN;
			_currentLevel++;
			if (_currentLevel > BuildingConfig.LEVEL_MAX) {
				_currentLevel = 1;
				_currentBuildingIdIndex++;
				if (_currentBuildingIdIndex >= buildingIDs.Length) _currentBuildingIdIndex = 0;
				_spriteBaseName = buildingIDs[_currentBuildingIdIndex];
			}
		}
		UpdateTexture();
	}
	
	void UpdateTexture() {
		string spriteName = _spriteBaseName + "_level_" + _currentLevel+ "_" + _currentState;
		_currentSprite.SetSprite(spriteName);
		
		// timer
		Invoke("UpdateState", updateSpeed);
	}
}
