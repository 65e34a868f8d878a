using UnityEngine;

// One audio source of a sound controller and what it is playing.
public class SoundControllerObject
{
	public string id;
	public AudioSource source;
	public string filename;
	public float volume;
	public float fadeInTime;
	public float loopTime;
	public float elapsedTime;
	public bool isFadingIn;
	public bool isFadingOut;
	/// <summary>
	/// Starts at -1, lower than any priority of zero or more.
	/// </summary>
	public int priority = -1;

	public SoundControllerObject(AudioSource source) {
		this.source = source;
	}
}
