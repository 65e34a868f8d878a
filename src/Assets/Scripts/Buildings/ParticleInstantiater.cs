using UnityEngine;

// Makes its particles from the prefab only when they are needed, and lets the last ones fade out before they go.
public class ParticleInstantiater : MonoBehaviour {
	public GameObject particlePrefab;
	
	ParticleSystem _system;
	GameObject _stopTarget;
	
	public void InitParticles() {
		// The prefab is instantiated once, on first use, and the same system is reused after that.
		if (_system == null) {
			GameObject go = (GameObject)Instantiate(particlePrefab);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			_system = go.GetComponent<ParticleSystem>();
		}
		// A restart before the fade has finished must not report completion to the stop target.
		CancelInvoke("StopParticlesComplete");
		_system.Play();
	}
	
	// Stops emitting; with notify, the target gets StopParticlesComplete(this) once the particles are gone
	public void StopParticles(bool notify, GameObject target) {
		if (_system == null) return;
		
		_system.Stop();
		
		if (!notify) return;
		_stopTarget = target;
		// Waiting startLifetime lets the last particle emitted die before the target is told.
		Invoke("StopParticlesComplete", _system.startLifetime);
	}
	
	public void DestroyParticles() {
		CancelInvoke("StopParticlesComplete");
		if (_system != null) Destroy(_system.gameObject);
		_system = null;
	}
	
	void StopParticlesComplete() {
		// The target must have a StopParticlesComplete(ParticleInstantiater) method to receive
		// this.
		_stopTarget.SendMessage("StopParticlesComplete", this);
	}
}
