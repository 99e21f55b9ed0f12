/*
 * Plays sounds by group name. Each play loads the clip from Resources at "Sounds/" plus the group,
 * creates a GameObject with its own AudioSource, and records it as a PlayingSound in one static
 * list. Finished sounds are pruned from the list at each play. Stop and StopAllSounds stop sounds
 * before dropping them from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Sound
{
    /// <summary>
    /// Plays the game's sound groups by name. A group's clip is the audio asset "Sounds/&lt;group&gt;";
    /// each sound gets its own source, at a point or following a transform for 3D sounds.
    /// </summary>
    public static class DoctorAudio
    {
        private const string SoundGroupsPath = "Sounds/";

        /// <summary>
        /// Every sound started and not yet released, shared by all callers; looping sounds stay
        /// here until they are stopped.
        /// </summary>
        private static readonly List<PlayingSound> _playingSounds = new List<PlayingSound>();

        public static bool HasRegisteredSoundGroup(string soundGroup)
        {
            // Loads the clip just to test for it; Play loads it a second time for the source.
            return !string.IsNullOrEmpty(soundGroup) && Resources.Load<AudioClip>(SoundGroupsPath + soundGroup) != null;
        }

        public static PlayingSound Play2D(string soundGroup, bool repeat = false)
        {
            return Play(soundGroup, repeat, null, Vector3.zero);
        }

        public static PlayingSound Play3D(string soundGroup, Vector3 position, bool repeat = false)
        {
            return Play(soundGroup, repeat, null, position);
        }

        public static PlayingSound Play3D(string soundGroup, Transform follow, bool repeat = false)
        {
            return Play(soundGroup, repeat, follow, Vector3.zero);
        }

        public static void Stop(string soundGroup)
        {
            // Runs backwards so that RemoveAt does not skip the entry after a removed one. The
            // group name must match exactly, case included.
            for (int i = _playingSounds.Count - 1; i >= 0; i--)
            {
                if (_playingSounds[i].SoundGroup == soundGroup)
                {
                    _playingSounds[i].Stop();
                    _playingSounds.RemoveAt(i);
                }
            }
        }

        public static void StopAllSounds()
        {
            for (int i = 0; i < _playingSounds.Count; i++)
            {
                _playingSounds[i].Stop();
            }
            _playingSounds.Clear();
        }

        private static PlayingSound Play(string soundGroup, bool repeat, Transform follow, Vector3 position)
        {
            ReleaseFinishedSounds();

            if (!HasRegisteredSoundGroup(soundGroup))
            {
                Debug.LogWarning("[DoctorAudio] Unknown sound group: " + soundGroup);
                // An unknown group still returns a PlayingSound with no source, and it is not
                // recorded in the list.
                return new PlayingSound(soundGroup, null);
            }

            var soundObject = new GameObject("Sound " + soundGroup);
            if (follow != null)
            {
                // With worldPositionStays false, the sound sits at the followed transform's own
                // position and moves with it.
                soundObject.transform.SetParent(follow, false);
            }
            else
            {
                soundObject.transform.position = position;
            }

            var source = soundObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(SoundGroupsPath + soundGroup);
            // A looping source never stops by itself, so only Stop or StopAllSounds releases it.
            source.loop = repeat;
            source.Play();

            var playingSound = new PlayingSound(soundGroup, source);
            _playingSounds.Add(playingSound);
            return playingSound;
        }

        private static void ReleaseFinishedSounds()
        {
            for (int i = _playingSounds.Count - 1; i >= 0; i--)
            {
                // A source destroyed with its scene or its followed transform counts as finished.
                if (!_playingSounds[i].IsPlaying)
                {
                    _playingSounds[i].Stop();
                    _playingSounds.RemoveAt(i);
                }
            }
        }
    }
}
