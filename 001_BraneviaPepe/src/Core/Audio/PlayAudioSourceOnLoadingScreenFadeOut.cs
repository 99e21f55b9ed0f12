using System;
using Branevia.Messaging;
using Branevia.Pepe.Business.Loading;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
    /// <inheritdoc />
    /// <summary>
    /// Play an attached AudioSource when the LoadingScreenFadeOutStartMessage is raised
    /// </summary>
    public class PlayAudioSourceOnLoadingScreenFadeOut : MonoBehaviour
    {
        [SerializeField] 
        private AudioSource _audioSource;

        [SerializeField, Range(-80, 20)]
        private float _onLoadingScreenFadeOutVolume;

        private void OnEnable()
        {
            // Stop playing the audio at the enabled stat of the gameobject
            _audioSource.Stop();

            // Add the listener to the event
            MessageRouter.AddListener<LoadingScreenFadeOutStartMessage>(OnLoadingScreenFadeOut);
        }

        private void OnDisable()
        {
            // Remove the listener
            MessageRouter.RemoveListener<LoadingScreenFadeOutStartMessage>(OnLoadingScreenFadeOut);
        }

        /// <summary>
        /// Play the audiosource and set the volume of the related channels
        /// </summary>
        /// <param name="obj">input event data</param>
        private void OnLoadingScreenFadeOut(LoadingScreenFadeOutStartMessage obj)
        {
            // Music and ambience are set at once to the same value, without a fade.
            AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.MusicVolume, _onLoadingScreenFadeOutVolume);
            AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.AmbiencesVolume, _onLoadingScreenFadeOutVolume);
            _audioSource.Play();
        }
    }
}
