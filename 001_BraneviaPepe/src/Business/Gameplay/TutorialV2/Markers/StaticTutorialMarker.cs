/*
 * Exposes a serialized label as a tutorial marker. An empty label is never registered, and
 * OnDestroy unregisters only when registration succeeded and the manager still exists. GetPosition
 * is virtual so subclasses can report another point.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
    /// <summary>
    /// Marker that is registered when the component starts, and unregistered when destroyed.
    /// </summary>
    public class StaticTutorialMarker : MonoBehaviour, ITutorialMarker
    {
        [UsedImplicitly]
        [SerializeField] private string _label;
        /// <summary>
        /// This holds RegisterMarker's result, not merely whether registration was attempted.
        /// </summary>
        private bool _registered;

        [UsedImplicitly]
        private void Start()
        {
            if (!string.IsNullOrEmpty(_label))
            {
                _registered = TutorialManagerV2.Instance.RegisterMarker(this, true);
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            if (_registered && TutorialManagerV2.Instance != null)
            {
                TutorialManagerV2.Instance.UnregisterMarker(this);
                _registered = false;
            }
        }

        public virtual Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }

        public string GetMarker()
        {
            return _label;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }
    }
}
