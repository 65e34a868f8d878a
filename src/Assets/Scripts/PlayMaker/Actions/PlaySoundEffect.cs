/*
 * PlayMaker state action that, on entering its state, plays a named sound with the given priority
 * through the SoundEffectsController singleton, then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Spleiselaget")]
	[Tooltip("Play Sound Effect")]
	public class PlaySoundEffect : FsmStateAction
	{
		[Tooltip("Id (\"name\") of sound")]
		public FsmString song;
		
		[Tooltip("Priority")]
		public FsmInt priority = -1;
		
		[Tooltip("Volume")]
		public FsmFloat volume = 0f;
		
		public override void Reset()
		{
			if (song != null)
			{
				song.Value = string.Empty;
			}
		}

		public override void OnEnter()
		{
			// A volume left at 0 is sent as -1.
			float audioVolume = volume.Value != 0f ? volume.Value : -1f;
			MonoSingleton<SoundEffectsController>.instance.Play(song.Value, priority.Value, audioVolume);
			Finish();
		}
	}
}
