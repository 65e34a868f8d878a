/*
 * Shows smoke for a building's level and state: children named 'Level N' hold state children whose
 * lowercased names match the state strings, and those hold ParticleInstantiater objects.
 * UpdateLevelAndState returns early when nothing changed; otherwise it destroys the previous
 * state's particles, activates only the matching level and state, and starts their particles.
 */
using UnityEngine;

public class BuildingPipeSmoke : MonoBehaviour {
	int _currentLevel = -1;
	string _currentState;
	Transform _currentStateObj;
	
	public void UpdateLevelAndState(int level, string state) {
		if (_currentLevel == level && _currentState == state) return;
		
		// clean
		if (_currentStateObj != null) {
			int numOldParticles = _currentStateObj.childCount;
			for (int i = 0; i < numOldParticles; i++) {
				ParticleInstantiater pi = _currentStateObj.GetChild(i).GetComponent<ParticleInstantiater>();
				pi.gameObject.SetActive(false);
				pi.DestroyParticles();
			}	
		}
		_currentStateObj = null;
		
		// find level
		Transform curLevelObj = null;
		int numLevels = transform.childCount;
		for (int i = 0; i < numLevels; i++) {
			Transform l = transform.GetChild(i);
			if (l.name == "Level " + level) {
				curLevelObj = l;
				l.gameObject.SetActive(true);
			} else {
				l.gameObject.SetActive(false);
			}
		}
		
		// check if wasn't found
		if (curLevelObj == null) {
			// On a missing level or state, the stored level and state are left as they were, so a
			// repeat call with the same values runs again.
			D.Err("Trying to create building smoke for a level that doesn't exist: '" + level + "'.");
			return;
		}
		
		// active
		curLevelObj.gameObject.SetActive(true);
		
		int numStates = curLevelObj.childCount;
		for (int i = 0; i < numStates; i++) {
			Transform s = curLevelObj.GetChild(i);
			if (s.name.ToLower() == state) {
				_currentStateObj = s;
				s.gameObject.SetActive(true);
			} else {
				s.gameObject.SetActive(false);
			}
		}
		
		// check if wasn't found
		if (_currentStateObj == null) {
			D.Err("Trying to create building smoke for a state that doesn't exist: '" + state + "'.");
			return;
		}
		
		int numParticles = _currentStateObj.childCount;
		for (int i = 0; i < numParticles; i++) {
			ParticleInstantiater pi = _currentStateObj.GetChild(i).GetComponent<ParticleInstantiater>();
			pi.gameObject.SetActive(true);
			pi.InitParticles();
		}
		
		_currentLevel = level;
		_currentState = state;
	}
}
