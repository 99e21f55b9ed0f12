/*
 * Adds flag-driven scheduled playback on top of the audio player facade.
 */
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
	public interface IAudioScheduler : IAudioPlayerFacade
	{
		void Play(string audioId, AudioSchedulerFlags flags, AudioSchedulerParameters parameters);
	}
}
