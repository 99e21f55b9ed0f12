/*
 * Blends a target transform from the pose it had when enabled toward a reference transform, using
 * two factors in the 0–1 range, one for rotation and one for position, then adds fixed rotation
 * and position offsets.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Misc.AnimationHelpers
{
    public class LookAtUICamera : MonoBehaviour
    {
        [SerializeField][UsedImplicitly] private Transform _target = null;
        [SerializeField][UsedImplicitly] private Transform _referencePos = null;
        
        [SerializeField][Range(0, 1)][UsedImplicitly] private float _lookTransition = 0f;
        [SerializeField][Range(0, 1)][UsedImplicitly] private float _moveTransition = 0f;
        [SerializeField][UsedImplicitly] private float _verticalOffset = 0f;
        [SerializeField][UsedImplicitly] private Vector3 _postTransformOffset = new Vector3(); 
        [SerializeField][UsedImplicitly] private Vector3 _postRotationOffset = new Vector3();
        [SerializeField][UsedImplicitly] private int _highlightValue = 0;

        [SerializeField][UsedImplicitly] private bool _startTransition = false;
        
        private Quaternion _originalRotation;
        private Vector3 _originalPosition;

        public Transform ReferenceTransform
        {
            get { return _referencePos; }
            set { _referencePos = value; }
        }
        
        [UsedImplicitly]
        private void OnEnable()
        {
            // The blend starts from the pose at enable time, so re-enabling re-bases it on
            // wherever the target is at that moment.
            _originalPosition = _target.position;
            _originalRotation = _target.rotation;
        }

        [UsedImplicitly]
        private void Update()
        {
            // Nothing moves until _startTransition is set and a reference exists; until then the
            // target keeps its last pose.
            if (!_startTransition)
            {
                return;
            }

            if (_referencePos == null)
            {
                return;
            }

            Quaternion referenceRotation = _referencePos == null ? transform.rotation : _referencePos.rotation;
            Vector3 referencePosition = _referencePos == null ? transform.position : _referencePos.position;

            _target.rotation = Quaternion.Slerp(_originalRotation, referenceRotation, _lookTransition);

            // The rotation offset is added in Euler angles after the slerp, so it applies at every
            // blend factor.
            Vector3 newRotation = _target.rotation.eulerAngles + _postRotationOffset;

            _target.rotation = Quaternion.Euler(newRotation);

            // Example: original (0,0,0), reference (10,0,0), _moveTransition 0.5 and offset
            // (0,1,0) give (5,1,0).
            _target.position = Vector3.Lerp(_originalPosition, referencePosition, _moveTransition) + _postTransformOffset;
        }
    }
}
