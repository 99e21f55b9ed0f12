/*
 * Plays a looping sound while a bar's anchorMax.x grows from frame to frame, raising the pitch
 * with the fill and stopping the sound when the fill holds still. Each drop in fill while playing
 * increments _loopCount, which shifts the pitch range up by _pitchIncrement. Disabling resets the
 * count and stops the sound.
 */
using System;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
    [RequireComponent(typeof(RectTransform))]
    public class ProgressBarSoundPlayer : BaseSoundPlayer
    {
        [SerializeField]
        private float _minPitch;

        [SerializeField]
        private float _maxPitch;

        [SerializeField]
        private float _pitchIncrement;

        [SerializeField]
        private RectTransform _rectTransform;

        private bool _playing;
        private int _loopCount;

        private float _lastAnchor;
        private float _currentAnchor;

        private IAudioPlayerFacade _audioFacade;

        private IPlayingAudio _playingAudio;

        private void Start()
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            _audioFacade = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>(true);
        }

        private void Update()
        {
            _lastAnchor = _currentAnchor;
            _currentAnchor = _rectTransform.anchorMax.x;

            if (_currentAnchor > _lastAnchor)
            {
                if (_playing == false)
                {
                    _playingAudio = _audioFacade.Play2D(_soundName, true);
                    _playing = true;
                }

                float targetPitch = _pitchIncrement * _loopCount;
                // Example: with min 1, max 2, an increment of 0.1, two drops and a fill of 0.5,
                // this gives Lerp(1.2, 2.2, 0.5) = 1.7.
                float currentPitch = Mathf.Lerp(targetPitch + _minPitch, targetPitch + _maxPitch, _currentAnchor);
                _playingAudio.SetPitch(currentPitch);
            }
            else if (Math.Abs(_currentAnchor - _lastAnchor) < .01f && _playing)
            {
                _audioFacade.Stop(_soundName);
                _playing = false;
            }

            if (_currentAnchor < _lastAnchor && _playing)
            {
                _loopCount++;
            }
        }

        private void OnDisable()
        {
            _loopCount = 0;

            if (_playing)
            {
                _audioFacade.Stop(_soundName);
                _playing = false;
            }
        }
    }
}
