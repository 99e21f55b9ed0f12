/*
 * Fits the home screen camera to the screen aspect ratio: one curve maps aspect to field of view,
 * the other to the local z offset of the camera holder. The fit is applied at Start and on each
 * layer-0 change into HOME. AnimFovToHome instead eases from the city field of view and zero
 * distance to the fitted values, and Update writes the eased values each frame until both finish.
 */
using Branevia.UI.Base;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Transition
{
    public class HomeScreenFOVFitter : MonoBehaviour
    {
        [SerializeField] private AnimationCurve _fovCurve;
        [SerializeField] private AnimationCurve _distanceCurve;
        [SerializeField] private Camera _camera;
        [SerializeField] private Transform _cameraPosition;
        /// <summary>
        /// Start value of the field-of-view animation in AnimFovToHome.
        /// </summary>
        [SerializeField] private float _cityFov = 20.0f;

        /// <summary>
        /// True only while an AnimFovToHome animation is running; Update does nothing otherwise.
        /// </summary>
        private bool _updatingCameraFOV;
        private TimeBasedSmoothedStep _fovSmoothedStep;
        private TimeBasedSmoothedStep _distSmoothedStep;

        private void Start()
        {
            UpdateCameraFOVAndPosition();
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
        }

        private void OnDestroy()
        {
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
        }

        private void OnAfterViewStateChange(string previous, string current, int layer, object context)
        {
            if (layer != 0)
            {
                return;
            }
            // Arrivals from HOME_CITY_TRANSITION skip the snap, leaving any running animation to
            // reach the fitted values on its own.
            if (!current.Equals("HOME", System.StringComparison.Ordinal) || 
                previous.Equals("HOME_CITY_TRANSITION", System.StringComparison.Ordinal))
            {
                return;
            }
            UpdateCameraFOVAndPosition();
        }

        private void Update()
        {
            if (!_updatingCameraFOV)
            {
                return;
            }
            _camera.fieldOfView = _fovSmoothedStep.GetValue();
            SetCameraDistance(_distSmoothedStep.GetValue());

            // The flag clears only when both steps are done; the last frame writes values at or
            // past their end, which SmoothStep clamps to the targets.
            if (_fovSmoothedStep.Finished() && _distSmoothedStep.Finished())
            {
                _updatingCameraFOV = false;
            }
        }

        public void AnimFovToHome(float time)
        {
            _updatingCameraFOV = true;
            _fovSmoothedStep.SetValue(_cityFov, GetFOVValue(), time);
            // A time of zero or less makes both steps last one second, because
            // TimeBasedSmoothedStep falls back to a ratio of 1.
            _distSmoothedStep.SetValue(0, GetDistanceValue(), time);
        }

        private float GetFOVValue()
        {
            return _fovCurve.Evaluate(_camera.aspect);
        }

        private float GetDistanceValue()
        {
            return _distanceCurve.Evaluate(_camera.aspect);
        }

        [ContextMenu("UpdateCameraFOVAndPosition")]
        private void UpdateCameraFOVAndPosition()
        {
            _camera.fieldOfView = GetFOVValue();
            SetCameraDistance(GetDistanceValue());
        }

        private void SetCameraDistance(float distValue)
        {
            // Vector3 is a value type, so the position is copied, changed and written back;
            // setting localPosition.z directly would not compile.
            var pos = _cameraPosition.localPosition;
            pos.z = distValue;
            _cameraPosition.localPosition = pos;
        }
    }
}
