/*
 * Switches the audio mixer to a per-stage snapshot and plays an optional transition sound, picked
 * by index from a serialized array of snapshot and sound names. The audio player is resolved
 * lazily on first use and cached.
 */
using System;
using Branevia.Pepe.Core.Audio;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.Audio
{
    [Serializable]
    public class PrankFastForwardAudioData
    {
        [Tooltip("Name of the snapshot in LT Mixer.")]
        public string SnapshotName;

        [Tooltip("Sound played during transition into this state.")]
        public string TransitionSoundName;
    }

    public class PrankFastForwardSoundController : MonoBehaviour
    {
        [SerializeField]
        [UsedImplicitly]
        private PrankFastForwardAudioData[] _prankFastForwardsAudioData;

        private IAudioPlayerFacade _audioPlayerCached;

        private IPlayingAudio _transitionPlayingAudio;

        /// <summary>
        /// Resolved on first access and stored, so later calls reuse the same facade.
        /// </summary>
        private IAudioPlayerFacade _audioPlayer => _audioPlayerCached ??
                                                   (_audioPlayerCached =
                                                       ServiceFactory.Instance.Resolve<IAudioPlayerFacade>(true));

        public void SetSnapshotIndex(int index)
        {
            // Out-of-range indices are logged and ignored, leaving the current snapshot unchanged.
            if (index < 0 || index >= _prankFastForwardsAudioData.Length)
            {
                Debug.LogErrorFormat("[{0}::SetSnapshotIndex] '{1}' is not a valid snapshot index!", nameof(PrankFastForwardSoundController), index);
                return;
            }

            var data = _prankFastForwardsAudioData[index];

            AudioMixerController.Instance.ChangeToSnapshot(data.SnapshotName, 0f);

            // A null or empty transition sound name switches the snapshot silently.
            if (string.IsNullOrEmpty(data.TransitionSoundName) == false)
            {
                // Stopping a still-playing transition keeps at most one tracked transition sound
                // from this controller playing at a time.
                if (_transitionPlayingAudio != null && _transitionPlayingAudio.IsPlaying)
                {
                    _transitionPlayingAudio.Stop();
                }

                _transitionPlayingAudio = _audioPlayer.Play2D(data.TransitionSoundName);
            }
        }

        public void SetDefaultSnapshot()
        {
            AudioMixerController.Instance.ChangeToDefaultSnapshot();
        }
    }
}
