/*
 * Spins its transform every frame about Axis at Speed degrees per second in local space,
 * optionally ignoring time scale.
 */
using Branevia.Messaging;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class ObjectRotator : MonoBehaviour
    {
        public Vector3 Axis;

        public float Speed;

        public bool UseUnscaledTime;

        [SerializeField]
        private bool _randomInitialRotation;

        private Transform _transform;

        private void Start()
        {
            _transform = transform;

            if (_randomInitialRotation)
            {
                // Random.Range with ints leaves out the maximum, so the starting yaw is a whole
                // degree from 0 to 359.
                _transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
            }
        }

        private void Update()
        {
            _transform.Rotate(Axis, Speed * (UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime));
        }
    }
}
