using System.Collections.Generic;
using UnityEngine;

// The audio sources the music and the sound effects play through,
// made on first use on one object that is kept across scenes.
public static class AudioSourceController
{
	private const int NUM_MUSIC_SOURCES = 2;		// one fades out while the next fades in
	private const int NUM_EFFECTS_SOURCES = 4;

	private static List<AudioSource> _music;
	private static List<AudioSource> _effects;

	public static List<AudioSource> Music {
		get { Fill(); return _music; }
	}

	public static List<AudioSource> Effects {
		get { Fill(); return _effects; }
	}

	private static void Fill() {
		if (_music != null && _music[0]) return;

		GameObject go = new GameObject("Audio Sources");
		Object.DontDestroyOnLoad(go);
		_music = AddSources(go, NUM_MUSIC_SOURCES);
		_effects = AddSources(go, NUM_EFFECTS_SOURCES);
	}

	private static List<AudioSource> AddSources(GameObject go, int num) {
		List<AudioSource> list = new List<AudioSource>();
		for (int i = 0; i < num; i++) {
			list.Add(go.AddComponent<AudioSource>());
		}
		return list;
	}
}
