/*
 * Places this object at the reflection of a target transform across an axis-aligned plane through
 * an offset transform's position, and turns its forward to the reflected target forward, each
 * LateUpdate. CheckForModifications caches a per-axis sign and offset, rebuilt only when the plane
 * or offset position changes or a caller forces it. SetTarget or the override fields supply the
 * target.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Components.Mirroring
{
	public class MirrorTransform : MonoBehaviour
	{
		public MirrorPlane Plane;

		private Transform _target;

		private Transform _positionOffsetTarget;

		private MirrorPlane _oldPlane;
		private Vector3 _oldPositionOffset;

		private Transform _transform;
		private Vector3 _targetDirection;
		private Vector3 _position;
		private Vector3 _mirroringHelper;
		private Vector3 _positionOffsetHelper;

		[Header("Override options")]
		public bool OverrideTarget;
		public Transform TargetOverride;
		public Transform TargetOffsetOverride;

		[UsedImplicitly]
		void Start()
		{
			_transform = GetComponent<Transform>();
			_position = new Vector3();
			_mirroringHelper = new Vector3();

			if (OverrideTarget && TargetOverride != null)
			{
				SetTarget(TargetOverride, TargetOffsetOverride);
			}

			// With no target the component disables itself, so LateUpdate stops until SetTarget
			// supplies one.
			enabled = _target != null;
			CheckForModifications(enabled);
		}

		[UsedImplicitly]
		void LateUpdate()
		{
			if (_target == null)
			{
				enabled = false;
				return;
			}

			CheckForModifications();
			//Calculate position and direction
			_targetDirection = _target.forward;
			_targetDirection.x *= _mirroringHelper.x;
			_targetDirection.y *= _mirroringHelper.y;
			_targetDirection.z *= _mirroringHelper.z;

			// For the YZ plane with offset x = 3 and target x = 5, this gives -1 * 5 + 6 = 1, the
			// reflection of 5 across x = 3.
			_position.x = _mirroringHelper.x* _target.position.x + _positionOffsetHelper.x;
			_position.y = _mirroringHelper.y* _target.position.y + _positionOffsetHelper.y;
			_position.z = _mirroringHelper.z* _target.position.z + _positionOffsetHelper.z;
			//Move to position
			_transform.forward = _targetDirection;
			_transform.position = _position;
		}

		private void CheckForModifications(bool force = false)
		{
			var offsetPosition = _positionOffsetTarget == null ? Vector3.zero : _positionOffsetTarget.position;
			// Skips the rebuild unless the plane or offset position changed or a caller forces it.
			if (_oldPlane == Plane && offsetPosition == _oldPositionOffset && !force)
			{
				return;
			}

			//Recalculate the OffsetHelpers
			_mirroringHelper = Vector3.one;
			_positionOffsetHelper = Vector3.zero;
			switch (Plane)
			{
				case MirrorPlane.YZ:
					_mirroringHelper.x = -1;
					// Reflecting p across a plane at o is 2o - p, so the offset is stored doubled.
					_positionOffsetHelper.x = offsetPosition.x * 2;
					break;
				case MirrorPlane.XZ:
					_mirroringHelper.y = -1;
					_positionOffsetHelper.y = offsetPosition.y * 2;
					break;
				case MirrorPlane.XY:
					_mirroringHelper.z = -1;
					_positionOffsetHelper.z = offsetPosition.z * 2;
					break;
			}
			_oldPositionOffset = offsetPosition;
			_oldPlane = Plane;
		}

		public void SetTarget(Transform newTarget, Transform positionOffsetTarget)
		{
			_target = newTarget;
			_positionOffsetTarget = positionOffsetTarget;

			enabled = _target != null;
			CheckForModifications(enabled);
		}
	}
}
