/*
 * A tutorial marker for world objects. It is registered from Awake with its serialized label, or
 * later through Register with a label given at runtime. CopyTo copies the label onto another
 * WorldTutorialMarker.
 */
using JetBrains.Annotations;
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
    public class WorldTutorialMarker : MonoBehaviour, ITutorialMarker, ICharacterPrefabComponent
    {
        [UsedImplicitly]
        [SerializeField] private string _label;
        private bool _isRegistered;

        [UsedImplicitly]
        private void Awake()
        {
            Register(_label);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            if (_isRegistered && TutorialManagerV2.Instance != null)
            {
                TutorialManagerV2.Instance.UnregisterMarker(this);
            }
        }

        public string GetMarker()
        {
            return _label;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }

        public bool Register(string markerLabel)
        {
            // This does nothing once the marker is registered or when the label is empty, and it
            // returns the current registration state.
            if (!_isRegistered && !string.IsNullOrEmpty(markerLabel))
            {
                _label = markerLabel;
                var tutorialManager = TutorialManagerV2.Instance;
                // The result is false when no manager exists, so a later Register call can retry
                // after Awake failed.
                _isRegistered = tutorialManager != null && TutorialManagerV2.Instance.RegisterMarker(this, true);
            }

            return _isRegistered;
        }

        public void CopyTo(ref Object tutorialMarker)
        {
            ((WorldTutorialMarker)tutorialMarker)._label = _label;
        }
    }
}
