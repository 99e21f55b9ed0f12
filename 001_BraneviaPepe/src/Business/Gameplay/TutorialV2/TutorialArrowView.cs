/*
 * Drives a UI arrow that points at a tutorial marker. HandleTargetSet stores the target,
 * direction, offset and scale ratio, then toggles the Animator's Show flag. While the arrow is
 * shown and its target object is active, Update rotates and repositions it every frame. Awake must
 * run before the first target is set, because it captures the anchors and position that every
 * later call restores.
 */
using System;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.HomeScreen;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
	public class TutorialArrowView : MonoBehaviour
	{
		/// <summary>
		/// Name of the Animator bool parameter. It must match a parameter in the arrow's animator
		/// controller.
		/// </summary>
		private const string                   _showBoolean = "Show";
		
		private Vector2 _defaultMinAnchor;
		private Vector2 _defaultMaxAnchor;
		private Vector3 _defaultPosition;
		private Vector3 _arrowSize;
		private RectTransform                               _rectTransform;
		private ITutorialMarker                             _target;
		private GameObject                                  _targetGameObject;
		private ETutorialArrowBehaviour                     _arrowRelativePosition;
		private Animator                                    _animator;
		/// <summary>
		/// Gates the per-frame update and lets Hide skip redundant animator calls.
		/// </summary>
		private bool                                        _isShowing;
		private Vector3                                     _offset;
		/// <summary>
		/// Scales the direction-plus-offset displacement. It defaults to 1.
		/// </summary>
		private float                                       _ratio;

		[UsedImplicitly]
		private void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();
			_animator      = GetComponent<Animator>();
			_offset        = Vector3.zero;
			_defaultMinAnchor = _rectTransform.anchorMin;
			_defaultMaxAnchor = _rectTransform.anchorMax;
			_defaultPosition  = _rectTransform.anchoredPosition;
		}

		/// <summary>
		/// Anchors and position are reset first, because world targets overwrite them. A null target
		/// clears the target object, so the arrow hides.
		/// </summary>
		public void HandleTargetSet(ITutorialMarker target, ETutorialArrowBehaviour arrowRelativePositions, Vector2 arrowOffset, float ratio = 1f)
		{
			_rectTransform.anchorMin        = _defaultMinAnchor;
			_rectTransform.anchorMax        = _defaultMaxAnchor;
			_rectTransform.anchoredPosition = _defaultPosition;

			_target = target;
			_targetGameObject = null;
			if (_target != null)
			{
				_targetGameObject = _target.GetGameObject();
			}

			_arrowRelativePosition = arrowRelativePositions;
			_ratio = ratio;
			
			// Showing needs both a live target object and a direction other than NoArrow.
			// Otherwise the offset is cleared and the arrow hides.
			if (_targetGameObject != null && arrowRelativePositions != ETutorialArrowBehaviour.NoArrow)
			{
				_offset                = arrowOffset;
				
				Show();
			}
			else
			{
				_offset                = Vector3.zero;

				Hide();
			}
		}

		private void Hide()
		{
			if (!_isShowing)
			{
				return;
			}

			_isShowing = false;

			_animator.SetBool(_showBoolean, false);
		}

		/// <summary>
		/// Show writes the flag on every call, unlike Hide, which returns early when the arrow is
		/// already hidden.
		/// </summary>
		private void Show()
		{
			//Update Arrow's animator
			_animator.SetBool(_showBoolean, true);

			_isShowing = true;
		}

		/// <summary>
		/// Picks a rotation and a vector pointing from the arrow toward the target, then places the
		/// arrow on the opposite side. For example, Top with a zero offset and a ratio of 2 puts
		/// the arrow 3 units above a UI target, rotated by -90 degrees.
		/// </summary>
		private void UpdatePosition()
		{
			//Rotate arrow
			Vector3 positionFormule = Vector3.down;
			float rotation;

			switch (_arrowRelativePosition)
			{
				case ETutorialArrowBehaviour.Top:
					rotation = -90f;
					positionFormule = Vector3.down;

					break;
				case ETutorialArrowBehaviour.Bottom:
					rotation = 90f;
					positionFormule = Vector3.up;

					break;
				case ETutorialArrowBehaviour.Left:
					rotation = 0f;
					positionFormule = Vector3.right;

					break;
				case ETutorialArrowBehaviour.Right:
					rotation = 180f;
					positionFormule = Vector3.left;

					break;
				// Diagonal vectors are not normalized (length about 1.41). With ratio 1, TopRight
				// moves the arrow by (1.5, 1.5), about 2.12 units from the target.
				case ETutorialArrowBehaviour.TopRight:
					rotation = -135f;
					positionFormule = new Vector3(-1.0f, -1.0f);

					break;
				case ETutorialArrowBehaviour.TopLeft:
					rotation = -45f;
					positionFormule = new Vector3(1.0f, -1.0f);

					break;
				case ETutorialArrowBehaviour.BottomLeft:
					rotation = 45f;
					positionFormule = new Vector3(1.0f, 1.0f);

					break;
				case ETutorialArrowBehaviour.BottomRight:
					rotation = 135f;
					positionFormule = new Vector3(-1.0f, 1.0f);

					break;
				// Directions not listed keep no rotation and the downward vector.
				default:
					rotation = 0.0f;
					break;
			}

			// Set rotation to tail
			_rectTransform.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);

			//Update position
			if (_targetGameObject.transform is RectTransform)
			{
				// if target is an UI object
				_rectTransform.position = _target.GetPosition() + (-positionFormule * 1.5f + _offset) * _ratio;
			}
			else if (_target is HomeScreenSlotTutorialMarker && HomeScreenCamera.Instance != null)
			{
				// if target is a HomeScreen object
				Camera mainCamera     = HomeScreenCamera.Instance.TargetCamera;
				// Viewport coordinates run from 0 to 1 across the camera view, so they can serve
				// directly as normalized anchors. For example, (0.5, 0.5) anchors the arrow at the
				// screen centre. Depth is dropped.
				Vector3         targetWorldPos = mainCamera.WorldToViewportPoint(_target.GetPosition());
				
				var targetExternalUIPos = new Vector2(targetWorldPos.x, targetWorldPos.y);
				
				// Set anchor
				_rectTransform.anchorMin        = targetExternalUIPos;
				_rectTransform.anchorMax        = targetExternalUIPos;
				// Zeroing anchoredPosition places the pivot on the anchor point, so the next
				// position write offsets the arrow from the target's screen spot.
				_rectTransform.anchoredPosition = Vector2.zero;
				// Set position
				_rectTransform.position = _rectTransform.position + (-positionFormule * 1.5f + _offset) * _ratio;
			}
			else if (TouchCamera.TouchCameraInst != null)
			{
				//if target is a Game Object
				// As for a HomeScreen object, the viewport point is the normalized anchor.
				Vector2 targetViewportPos = TouchCamera.TouchCameraInst.TargetCamera.WorldToViewportPoint(_target.GetPosition());
				_rectTransform.anchorMin        = targetViewportPos;
				_rectTransform.anchorMax        = targetViewportPos;
				_rectTransform.anchoredPosition = Vector2.zero;
				// Unlike the other branches, this one adds only the offset and not the direction
				// displacement, so without an offset the arrow sits on the target point.
				_rectTransform.position         = _rectTransform.position + _offset * _ratio;
			}
		}

		#region Unity Methods

		[UsedImplicitly]
		private void Update()
		{
			// These conditions are rechecked every frame. While the target object is inactive the
			// arrow stops moving but stays shown.
			if (_targetGameObject != null && _targetGameObject.activeInHierarchy && _isShowing)
			{
				UpdatePosition();
			}
		}

		#endregion
	}
}
