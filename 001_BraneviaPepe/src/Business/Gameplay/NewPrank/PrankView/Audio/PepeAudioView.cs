/*
 * Forwards the battle's audio requests to the IAudioPlayerFacade service unchanged.
 */
using Branevia.Pepe.Core.Audio;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio
{
    /// <summary>
    /// The battle's sounds, played through the game's audio player.
    /// </summary>
    public class PepeAudioView : IAudioView
    {
        /// <summary>
        /// The facade is resolved from ServiceFactory on every call, not cached, so each call uses
        /// whatever instance is registered at that moment.
        /// </summary>
        private static IAudioPlayerFacade AudioPlayer => ServiceFactory.Instance.Resolve<IAudioPlayerFacade>();

        public void Play3DAudio(string audioId, Vector3 position, bool repeat = false)
        {
            AudioPlayer.Play3D(audioId, position, repeat);
        }

        public void Play2DAudio(string audioId, bool repeat = false)
        {
            AudioPlayer.Play2D(audioId, repeat);
        }

        public void Stop(string audioId)
        {
            AudioPlayer.Stop(audioId);
        }

        public void StopAll()
        {
            AudioPlayer.StopAll();
        }
    }
}
