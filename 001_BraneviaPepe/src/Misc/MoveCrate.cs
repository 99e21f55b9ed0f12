/*
 * Moves a crate toward a target Transform once MoveToTransform is called. Its speed comes from an
 * acceleration curve sampled at the travelled fraction, its scale grows toward the target's scale
 * times a multiplier, and its rotation settles near the end. Update does nothing until that call
 * sets _startMoving, and it stops once the fraction reaches 0.999. The animator's "Moving" flag
 * and speed follow the same fraction.
 */
using Branevia.UI.Base;
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    [ExecuteInEditMode]
    public class MoveCrate : MonoBehaviour
    {
        public Vector3 ScaleMultiplier = new Vector3(1f, 1f, 1f);
        [SerializeField]
        private Vector3 _offsetPosition = Vector3.zero;
        public AnimationCurve CrateAcceleration;
        public Animator Crate;

        public Transform CurrentTarget;
        public float PercentageToLandCrate;

        public float RotateSpeed;
        public float MinRotation, MaxRotation;
        public Quaternion MinRotationRot, MaxRotationRot;

        [Range(-1, 1f)]
        public float RotateRef;

        private float _maxMagnitude;
        private bool _startMoving;
        private float _speed;

        private Vector3 _targetPos;

        public void MoveToTransform(Transform transformPosition)
        {
            // The offset is kept only while the UI states contain "CRATES_POPUP"; otherwise it is
            // reset to zero and stays zero for later calls.
            _offsetPosition = UIManager.Instance.CurrentStates.Contains("CRATES_POPUP") ? _offsetPosition : Vector3.zero;
            CurrentTarget = transformPosition;
            _targetPos = CurrentTarget.position + _offsetPosition;
            // This start distance is measured to the target without the offset, and it is the
            // denominator of the travelled fraction in Update.
            _maxMagnitude = (transform.position - transformPosition.position).magnitude;
            _startMoving = true;
            Crate.SetBool("Moving", true);
        }

        private void Update()
        {
            if (!_startMoving)
                return;

            // Travelled fraction: with a start distance of 10 and 2 left, 2/10 gives 0.2, then 1 -
            // 0.2 gives 0.8.
            var currentPercentage = (transform.position - _targetPos).magnitude / _maxMagnitude;
            currentPercentage = 1 - currentPercentage;
            _speed = CrateAcceleration.Evaluate(currentPercentage);

            transform.position = Vector3.MoveTowards(transform.position, _targetPos, _speed * Time.deltaTime);

            var targetScale = CurrentTarget.localScale;
            targetScale.x *= ScaleMultiplier.x;
            targetScale.y *= ScaleMultiplier.y;
            targetScale.z *= ScaleMultiplier.z;
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, _speed * Time.deltaTime);

            // The animator plays at half the curve speed while the crate travels.
            Crate.speed = _speed/2;

            // Past the landing fraction the moving flag clears, animator speed returns to 1 and
            // rotation eases toward the target's rotation.
            if (currentPercentage >= PercentageToLandCrate)
            {
                Crate.SetBool("Moving", false);
                transform.rotation = Quaternion.Lerp(transform.rotation, CurrentTarget.rotation, Time.deltaTime*RotateSpeed);
                Crate.speed = 1;
            }

            if (currentPercentage >= 0.999f)
                _startMoving = false;
        }
    }
}
