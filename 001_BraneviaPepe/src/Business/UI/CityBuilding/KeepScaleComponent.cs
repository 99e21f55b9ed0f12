/*
 * Scales an object with the touch camera's zoom. The scale found at Awake is the base; on each
 * enable and each frame it is multiplied by ZoomCurve evaluated at the current zoom. Example: base
 * 2 and zoom 0.5 on the default linear curve give scale 1.
 */
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.CityBuilding;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public sealed class KeepScaleComponent : MonoBehaviour
    {
        [SerializeField] private AnimationCurve ZoomCurve = AnimationCurve.Linear (0, 0, 1, 1);

        private float _zoom;
        private Vector3 _scale;

        private void Awake()
        {
            _scale = transform.localScale;
        }

        private void OnEnable()
        {
            _zoom = ZoomCurve.Evaluate(TouchCamera.TouchCameraInst.CurrentZoom);
            transform.localScale = _scale * _zoom;
        }

        private void Update()
        {
            if (TouchCamera.TouchCameraInst != null)
            {
                _zoom = ZoomCurve.Evaluate(TouchCamera.TouchCameraInst.CurrentZoom);
                transform.localScale = _scale * _zoom;
            }
        }
    }
}
