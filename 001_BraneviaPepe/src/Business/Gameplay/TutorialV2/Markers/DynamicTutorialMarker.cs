/*
 * A tutorial marker whose label comes from a bound value. Each non-null value is formatted with
 * _markerFormat, or converted with ToString when there is no format, then upper-cased. The result
 * is registered with TutorialManagerV2 under that label, replacing any earlier registration. A
 * value that yields the empty label clears the label without registering, and OnDestroy
 * unregisters.
 */
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
    public class DynamicTutorialMarker : Binding, ITutorialMarker
    {
        private string _label;
        private bool _isRegistered;
        [SerializeField] private string _markerFormat;
        /// <summary>
        /// The label an empty value produces. SetValue treats it as having no marker.
        /// </summary>
        private string _emptyLabel;

        private DynamicTutorialMarker()
        {
            _emptyLabel = !string.IsNullOrEmpty(_markerFormat) ? string.Format(_markerFormat, string.Empty) : string.Empty;
        }

        protected override void SetValue(object obj)
        {
            // A null value leaves the current label and registration as they are.
            if (obj == null)
            {
                return;
            }

            // For example, format "SLOT_{0}" with value "shop" gives "SLOT_SHOP", and with no
            // format the value 7 gives "7".
            var newLabel = (string.IsNullOrEmpty(_markerFormat) ? obj.ToString() : string.Format(_markerFormat, obj)).ToUpper();

            if (_isRegistered)
            {
                // An unchanged label keeps the existing registration, so the manager is not called
                // again.
                if (newLabel.Equals(_label))
                {
                    return;
                }
                Unregister();
            }

            // At this point any previous registration has already been dropped, so an empty result
            // leaves the marker unregistered.
            if (newLabel == _emptyLabel)
            {
                _label = string.Empty;
                return;
            }

            _label = newLabel;
            // The stored flag is whatever RegisterMarker returns, so Unregister is only attempted
            // after a successful registration.
            _isRegistered = TutorialManagerV2.Instance.RegisterMarker(this, true);
        }

        protected override void OnDestroy()
        {
            Unregister();
            base.OnDestroy();
        }

        private void Unregister()
        {
            // When the manager is gone, the flag and label are kept as they are.
            if (_isRegistered)
            {
                if (TutorialManagerV2.Instance != null)
                {
                    TutorialManagerV2.Instance.UnregisterMarker(this);
                    _isRegistered = false;
                    _label = string.Empty;
                }
            }
        }

        public Vector3 GetPosition()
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
