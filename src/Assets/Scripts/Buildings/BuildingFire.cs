/*
 * Drives a building's fire effect: each child of this object is a level group named 'Level N'
 * whose children carry ParticleInstantiater components. UpdateLevelAndState selects one level
 * group and starts its particles; KillFire stops them and destroys this object once every particle
 * is stopped and destroyed.
 */
using UnityEngine;

public class BuildingFire : MonoBehaviour {
	private const int SPREAD_START = 20;
	
	private int _currentLevel = -1;
	private Transform _currentLevelObj;
	private int _numParticlesToDestroy;
	
	private int _currentActiveFires;
	private int _currentSpreadPercent = SPREAD_START;
	
	bool _hasStarted;
	
	/// <summary>
	/// UpdateLevelAndState may run Start before Unity does; _hasStarted keeps the
	/// particle-deactivating pass from running a second time.
	/// </summary>
	void Start() {
		if (_hasStarted) return;
		
		_hasStarted = true;
		int numChildren = transform.childCount;
		for (int i = 0; i < numChildren; i++) {
			Transform level = transform.GetChild(i);

			int numParticles = level.childCount;
			for (int j = 0; j < numParticles; j++) {
				ParticleInstantiater pi = level.GetChild(j).GetComponent<ParticleInstantiater>();
				pi.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Needs a level chosen by UpdateLevelAndState first. Inactive particles are destroyed at once;
	/// active ones are told to stop with this object passed, and StopParticlesComplete counts each
	/// one down. If no particle was active, the object is destroyed here.
	/// </summary>
	public void KillFire() {
		int numChildren = _currentLevelObj.childCount;
		_numParticlesToDestroy = numChildren;
		for (int i = 0; i < numChildren; i++) {
			ParticleInstantiater pi = _currentLevelObj.GetChild(i).GetComponent<ParticleInstantiater>();
			if (pi.gameObject.activeSelf) {
				pi.StopParticles(true, gameObject);
			} else {
				_numParticlesToDestroy--;
				pi.DestroyParticles();
			}
		}
		
		if (_numParticlesToDestroy == 0) DestroyImmediate(gameObject);
	}
	
	/// <summary>
	/// Stores the percent, then activates and starts every inactive particle of the current level,
	/// counting each in _currentActiveFires.
	/// </summary>
	public void UpdateSpread(int spreadPerc) {
		_currentSpreadPercent = spreadPerc;
		
		// init fires on the spot
		int numChildren = _currentLevelObj.childCount;
		for (int i = 0; i < numChildren; i++) {
			ParticleInstantiater pi = _currentLevelObj.GetChild(i).GetComponent<ParticleInstantiater>();
			
			if (pi.gameObject.activeSelf) continue;
			pi.gameObject.SetActive(true);
			pi.InitParticles();
			_currentActiveFires++;
		}
	}
	
	public void UpdateLevelAndState(int level) {
		if (!_hasStarted) Start();
		
		
		// The argument is replaced by 1, so only 'Level 1' is selected and later calls return at
		// the next check.
		level = 1;
		if (_currentLevel == level) return;
				
		// clean
		if (_currentLevelObj != null) {
			int numChildren = _currentLevelObj.childCount;
			for (int i = 0; i < numChildren; i++) {
				ParticleInstantiater pi = _currentLevelObj.GetChild(i).GetComponent<ParticleInstantiater>();
				pi.StopParticles(false, null);
			}	
		}
		_currentLevelObj = null;
		
		_currentActiveFires = 0;
		_currentSpreadPercent = SPREAD_START;
		
		// find level
		int numLevels = transform.childCount;
		for (int i = 0; i < numLevels; i++) {
			Transform l = transform.GetChild(i);
			if (l.name == "Level " + level) {
				_currentLevelObj = l;
				l.gameObject.SetActive(true);
			} else {
				l.gameObject.SetActive(false);
			}
		}
		
		// check if wasn't found
		if (_currentLevelObj == null) {
			D.Err("Trying to create building smoke for a level that doesn't exist: '" + level + "'.");
			return;
		}
		
		// active
		_currentLevelObj.gameObject.SetActive(true);
		
		// spread
		UpdateSpread(_currentSpreadPercent);
		
		_currentLevel = level;
	}
	
	/// <summary>
	/// When the last stopped particle reports in, the count reaches zero and the fire object is
	/// removed.
	/// </summary>
	void StopParticlesComplete(ParticleInstantiater particle) {
		_numParticlesToDestroy--;
		particle.DestroyParticles();
		
		if (_numParticlesToDestroy == 0) DestroyImmediate(gameObject);
	}
}
