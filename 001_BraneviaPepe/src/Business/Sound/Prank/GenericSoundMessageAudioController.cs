/*
 * Plays or stops the attached AudioSource whenever a GenericSoundMessage arrives whose identifier
 * matches _expectedGenericParameter exactly and case-sensitively. Each instance does only one of
 * the two, chosen by _enableAudioSource.
 */
using System;
using Branevia.Messaging;
using UnityEngine;

namespace Branevia.Pepe.Business.Sound.Prank
{
    [RequireComponent(typeof(AudioSource))]
    public class GenericSoundMessageAudioController : MonoBehaviour
    {
        /// <summary>
        /// RequireComponent guarantees an AudioSource on the object, but this field still has to be
        /// assigned in the inspector.
        /// </summary>
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private bool _enableAudioSource;
        [SerializeField] private string _expectedGenericParameter = "PlayEndmatchMusic";

        private void OnEnable()
        {
            MessageRouter.AddListener<GenericSoundMessage>(OnGenericSoundMessage);
        }

        private void OnDisable()
        {
            MessageRouter.RemoveListener<GenericSoundMessage>(OnGenericSoundMessage);
        }

        private void OnGenericSoundMessage(GenericSoundMessage msg)
        {
            // Check if the passed in message's Identifier is equal to the one we're supposed to handle.
            if (string.Equals(msg.Identifier, _expectedGenericParameter, StringComparison.Ordinal))
            {
                // The same message always gives the same action here: play when enabled, stop
                // otherwise.
                if (_enableAudioSource)
                {
                    _audioSource.Play();
                }
                else
                {
                    _audioSource.Stop();
                }
            }
        }
    }
}
