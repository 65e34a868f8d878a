// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): playback state over the game clock, no sound.
namespace UnityEngine {
	// A placeholder clip (Resources.Load of a sound): no samples, length 0.
	public class AudioClip : Object {
		/// <summary>
		/// Always 0; Unity's gives the clip's duration.
		/// </summary>
		public float length { get { return 0; } }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		float _time, _startClock;
		bool _playing;

		public float time {
			get { return _playing ? _time + Engine.time - _startClock : _time; }
			set { _time = value; _startClock = Engine.time; }
		}
		// Plays until the clip's length has passed.
		public bool isPlaying { get { return _playing && clip != null && time < clip.length; } }

		public void Play() {
			_startClock = Engine.time;
			_playing = true;
		}
		public void Pause() {
			_time = time;
			_playing = false;
		}
		public void Stop() {
			_playing = false;
			_time = 0;
		}
	}
}
