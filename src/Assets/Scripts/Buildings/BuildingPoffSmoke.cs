/*
 * Plays a particle burst on demand: StartPoff restarts it, cancelling any pending stop, then stops
 * it after its duration.
 */
using UnityEngine;

public class BuildingPoffSmoke : MonoBehaviour {
	ParticleSystem _system;
	
	void Awake() {
		_system = GetComponent<ParticleSystem>();
		_system.Stop();
	}
	
	public void StartPoff() {
		CancelInvoke("StopPoff");
		
		_system.Stop();
		_system.Play();
		
		Invoke("StopPoff", _system.duration);
	}
	
	void StopPoff() {
		_system.Stop();
	}
}
