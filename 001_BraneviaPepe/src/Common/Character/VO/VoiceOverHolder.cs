/*
 * Keeps one persistent parent object for loaded voice-over instances across scene loads. On Start,
 * an earlier holder hands over its children and is destroyed, and this one becomes the static
 * instance marked DontDestroyOnLoad. While enabled, it listens to VoiceOverLoader and reparents
 * each announced voice-over under itself.
 */
using Branevia.Pepe.Common.Assets;
using UnityEngine;

namespace Branevia.Pepe.Common.Character.VO
{
    public class VoiceOverHolder : MonoBehaviour
    {
        private static GameObject _gameObjectInstance = null;

        private VoiceOverLoader _voiceOverLoader;

        private void Start()
        {
            if (_gameObjectInstance != null)
            {
                // Voice-overs parented to the old holder move to this one, since the loader still
                // keeps references to them.
                Transform oldTransform = _gameObjectInstance.transform;
                // Always takes child 0, since each reparent removes that child from the old
                // transform's list.
                while (oldTransform.childCount > 0)
                {
                    oldTransform.GetChild(0).parent = transform;
                }
                Destroy(_gameObjectInstance);
            }

            _gameObjectInstance = gameObject;
            DontDestroyOnLoad(_gameObjectInstance);
        }

        private void OnEnable()
        {
            _voiceOverLoader = Frictionless.ServiceFactory.Instance.Resolve<VoiceOverLoader>();
            _voiceOverLoader.OnVoiceOverLoaded += OnVoiceOverLoaded;
        }

        private void OnDisable()
        {
            _voiceOverLoader.OnVoiceOverLoaded -= OnVoiceOverLoaded;
            _voiceOverLoader = null;
        }

        private void OnVoiceOverLoaded(GameObject obj)
        {
            obj.transform.parent = transform;
        }
    }
}
