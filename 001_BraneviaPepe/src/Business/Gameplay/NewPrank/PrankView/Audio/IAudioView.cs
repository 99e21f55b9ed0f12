/*
 * Plays audio by id, placed in 3D or flat in 2D, optionally repeating. Stop also takes the id.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio
{
    public interface IAudioView
    {
        void Play3DAudio(string audioId, Vector3 position, bool repeat = false);
        void Play2DAudio(string audioId, bool repeat = false);
        void Stop(string audioId);
    }
}
