/*
 * Audio playback facade that plays sounds by id, in 2D, in 3D at a position or in 3D following a
 * Transform. The AndForget variants return nothing. The others return an IPlayingAudio handle and
 * take a repeat flag that defaults to false.
 */
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{

    public interface IAudioPlayerFacade
    {
        void InitializeVoiceOverConfiguration();

        void Play2DAndForget(string audioId);

        IPlayingAudio Play2D(string audioId, bool repeat = false);

        void Play3DAndForget(string audioId, Vector3 position);

        IPlayingAudio Play3D(string audioId, Vector3 position, bool repeat = false);

        void Play3DAndForget(string audioId, Transform follow);

        IPlayingAudio Play3D(string audioId, Transform follow, bool repeat = false);

        void PlayVoiceOver(string eventName, string charName);

        void Stop(string audioId);

        void StopAll();
    }
}
