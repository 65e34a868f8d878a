/*
 * PlayMaker state action that, on entering its state, starts a song through the MusicController
 * singleton, fading the previous audio over fadeTime, and then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Spleiselaget")]
	[Tooltip("Play Music")]
	public class PlayMusic : FsmStateAction
	{
		[Tooltip("Id (\"name\") of song")]
		public FsmString song;

		[Tooltip("Volume")]
		public FsmFloat volume = 0f;
		
		[Tooltip("Fade time - for the audio that is playing before this!")]
		public FsmFloat fadeTime = 3f;
		
		[Tooltip("Loop point")]
		public FsmFloat loopPoint = 0f;
		
		public override void Reset()
		{
			if (song != null)
			{
				song.Value = string.Empty;
			}
		}

		public override void OnEnter()
		{
			// A volume left at 0 is passed on as -1.
			float audioVolume = volume.Value != 0f ? volume.Value : -1f;
			MonoSingleton<MusicController>.instance.Play(song.Value, fadeTime.Value, loopPoint.Value, audioVolume);
			Finish();
		}
	}
}
