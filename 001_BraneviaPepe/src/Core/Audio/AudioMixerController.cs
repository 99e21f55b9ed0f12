/*
 * Holds the game's mixer volumes in decibels and pushes them to the assigned AudioMixer, either at
 * once or through a per-frame coroutine fade. Every write goes through Apply, which records the
 * value in _values before touching the mixer, so GetParameterValue answers even with no mixer set.
 * Each parameter has at most one running fade in _fades, and any new set or fade stops the old one
 * first. One instance is kept: the scene's component if it wakes first, otherwise one created on
 * demand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Branevia.Pepe.Core.Audio
{
    /// <summary>
    /// The game's main audio mixer: the volume of its groups, in decibels, set at once or faded over
    /// time, and its snapshots. The values are kept here too, so they hold when no mixer is set.
    /// </summary>
    public class AudioMixerController : MonoBehaviour
    {
        public const float MIN_DB = -80f;
        public const float MAX_DB = 0f;

        private static AudioMixerController _instance;

        [SerializeField] private AudioMixer _mainAudioMixer;
        [SerializeField] private string _defaultSnapshotName = "Snapshot";

        private readonly Dictionary<EAudioMixerParameter, float> _values = new Dictionary<EAudioMixerParameter, float>();
        private readonly Dictionary<EAudioMixerParameter, Coroutine> _fades = new Dictionary<EAudioMixerParameter, Coroutine>();

        /// <summary>
        /// The controller of the scene, or one made for the whole game when the scene has none.
        /// </summary>
        public static AudioMixerController Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("AudioMixerController");
                    // Survives scene loads, so later lookups keep reaching the same controller.
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<AudioMixerController>();
                }

                return _instance;
            }
        }

        public AudioMixer MainAudioMixer
        {
            get { return _mainAudioMixer; }
        }

        private void Awake()
        {
            // Only this component is removed, not its GameObject; a scene controller that wakes
            // after Instance already made one is dropped this way.
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }

            _instance = this;
        }

        public float GetParameterValue(EAudioMixerParameter parameter)
        {
            float value;
            // A parameter never set reads as MAX_DB, that is 0 dB.
            return _values.TryGetValue(parameter, out value) ? value : MAX_DB;
        }

        public void SetParameterValue(EAudioMixerParameter parameter, float value)
        {
            StopFade(parameter);
            Apply(parameter, value);
        }

        /// <summary>
        /// Moves the volume to the value in equal steps over the duration (seconds).
        /// </summary>
        public void FadeParameterToValue(EAudioMixerParameter parameter, float value, float duration)
        {
            StopFade(parameter);
            // A zero or negative duration, or an inactive component that cannot run coroutines,
            // applies the value at once.
            if (duration <= 0f || !isActiveAndEnabled)
            {
                Apply(parameter, value);
                return;
            }

            // The fade starts from the last value stored here, not from one read back from the
            // mixer.
            _fades[parameter] = StartCoroutine(Fade(parameter, GetParameterValue(parameter), value, duration));
        }

        public void ChangeToSnapshot(string snapshotName, float transitionTime)
        {
            if (_mainAudioMixer == null)
            {
                return;
            }

            var snapshot = _mainAudioMixer.FindSnapshot(snapshotName);
            if (snapshot != null)
            {
                snapshot.TransitionTo(transitionTime);
            }
        }

        public void ChangeToDefaultSnapshot()
        {
            ChangeToSnapshot(_defaultSnapshotName, 0f);
        }

        private IEnumerator Fade(EAudioMixerParameter parameter, float from, float to, float duration)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                // Unscaled time keeps fades moving while the time scale is 0. Example: from -80 to
                // 0 over 2 s, 0.5 s in gives Lerp(-80, 0, 0.25) = -60.
                elapsed += Time.unscaledDeltaTime;
                // Lerp clamps its factor to 1, so a long last frame cannot push past the target.
                Apply(parameter, Mathf.Lerp(from, to, elapsed / duration));
                yield return null;
            }

            // Sets the exact target and clears this fade's entry once the loop ends.
            Apply(parameter, to);
            _fades.Remove(parameter);
        }

        private void StopFade(EAudioMixerParameter parameter)
        {
            Coroutine fade;
            if (_fades.TryGetValue(parameter, out fade))
            {
                if (fade != null)
                {
                    StopCoroutine(fade);
                }

                _fades.Remove(parameter);
            }
        }

        private void Apply(EAudioMixerParameter parameter, float value)
        {
            _values[parameter] = value;
            if (_mainAudioMixer != null)
            {
                // The enum name is used as the mixer's exposed parameter name.
                _mainAudioMixer.SetFloat(parameter.ToString(), value);
            }
        }
    }
}
