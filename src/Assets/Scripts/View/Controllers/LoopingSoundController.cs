using UnityEngine;

// A looping background sound on its own audio source, faded in on Play and out on FadeOut.
public abstract class LoopingSoundController<T> : MonoSingleton<T> where T : LoopingSoundController<T>
{
	private AudioSource _source;
	private bool _isOn;
	private float _volume = 1;
	private float _masterVolume = 1;
	private float _fadeSpeed;		// volume per second, below 0 while fading out

	public override void Init() {
		_source = gameObject.AddComponent<AudioSource>();
	}

	public void Play(string filename, float fadeTime, float volume = -1) {
		AudioClip clip = (AudioClip)Resources.Load("Audio/" + filename);
		if (!_isOn || _source.clip != clip) {
			_source.clip = clip;
			_source.volume = 0;
			_source.Play();
		}
		_isOn = true;
		_volume = volume == -1 ? 1 : volume;
		_fadeSpeed = _volume / Mathf.Max(fadeTime, 0.01f);
	}

	public void FadeOut(float fadeTime) {
		_fadeSpeed = -_volume / Mathf.Max(fadeTime, 0.01f);
	}

	public void SetMasterVolume(float volume) {
		_masterVolume = volume;
	}

	protected void Update() {
		if (!_isOn) return;

		_source.volume = Mathf.Clamp(_source.volume + _fadeSpeed * Time.deltaTime, 0, _volume * _masterVolume);
		if (_fadeSpeed < 0 && _source.volume == 0) {
			_isOn = false;
			_source.Stop();
		} else if (!_source.isPlaying) {
			_source.Play();
		}
	}
}
