/*
 * Keeps a shadow under a target object. Each LateUpdate it copies the target's world X and Z,
 * keeps its own height, and shrinks as the target rises above the local height recorded at Start.
 * Start caches the target transform, baseline height and scale that LateUpdate needs, and returns
 * early with a warning when there is no target. CopyTo carries the tuning values and local
 * transform to another Shadow.
 */
using Branevia.Pepe.Common.Util;
using UnityEngine;
using UnityEngine.Serialization;

namespace Branevia.Pepe.Misc
{
    public class Shadow : MonoBehaviour, ICharacterPrefabComponent
    {
        [FormerlySerializedAs("target")]
        public GameObject Target;

        public float MinScale = 0f;

        /// <summary>
        /// A relative height at or below this hides the renderer instead of scaling it.
        /// </summary>
        private const float _minimalHeightThreshold = -0.5f;
        private float _initialHeight;
        private Vector3 _initialScale;

        private Renderer _meshRenderer;

        private Transform _targetTransform;

        public float HeightPercentageToScale = 0.7f;

        private void Start()
        {
            if (Target == null)
            {
                Debug.LogWarning("Target not found in " + this, this);
                return;
            }

            _targetTransform = Target.transform;
            _initialHeight = _targetTransform.localPosition.y;
            _initialScale = transform.localScale;
            _meshRenderer = GetComponent<Renderer>();
        }

        private void LateUpdate()
        {
            if (Target == null)
                return;

            transform.position = new Vector3(_targetTransform.position.x, transform.position.y, _targetTransform.position.z);

            var newHeight = _targetTransform.localPosition.y - _initialHeight;

            if (newHeight > _minimalHeightThreshold)
            {
                // E.g. initial scale 1, rise 0.5, factor 0.7: the reduction of 0.35 gives scale
                // 0.65. A drop below the start gives a negative reduction, which the clamp caps at
                // the initial scale.
                var scaleReduction = newHeight * HeightPercentageToScale;
                // Each axis stays between MinScale and its own initial value.
                transform.localScale = new Vector3(Mathf.Clamp( _initialScale.x - scaleReduction, MinScale , _initialScale.x ) , 
                                                   Mathf.Clamp(_initialScale.y - scaleReduction , MinScale, _initialScale.y), 
                                                   Mathf.Clamp(_initialScale.z - scaleReduction , MinScale , _initialScale.z) );
                if (!_meshRenderer.enabled)
                    _meshRenderer.enabled = true;
            }
            else
            {
                if (_meshRenderer.enabled)
                    _meshRenderer.enabled = false;
            }
        }

        public void CopyTo(ref UnityEngine.Object copyTarget)
        {
            // The cast throws if the target is not a Shadow.
            var convertedTarget = (Shadow)copyTarget;
            convertedTarget.MinScale = MinScale;
            convertedTarget.HeightPercentageToScale = HeightPercentageToScale;
            convertedTarget.transform.localPosition = transform.localPosition;
            convertedTarget.transform.localRotation = transform.localRotation;
            convertedTarget.transform.localScale = transform.localScale;
        }

    }
}
