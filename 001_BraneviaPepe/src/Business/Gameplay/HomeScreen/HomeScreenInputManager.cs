/*
 * Handles single-touch input on the home screen: tapping 3D objects that implement
 * IHomeScreenInteractable, horizontal drag panning with inertia, and automatic panning on request.
 * The camera parent moves only along x and stays between the min and max marker transforms. A
 * CentralizeCameraMessage starts a timed pan whose duration comes from the distance curve, and it
 * blocks touch handling until the pan finishes. _mustWaitZeroTouch makes the manager ignore input
 * after a touch ends, is cancelled, starts over UI or is cut by an auto-pan, until a frame with no
 * touches. A SetInputMessage turns the whole object on or off.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Common.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    public class HomeScreenInputManager : MonoBehaviour
    {
        [SerializeField] private Camera _homeScreenCamera;
        [SerializeField] private Transform _cameraParent;

        [Header("Position Clamp")]
        [SerializeField] private Transform _minPosTransform;
        [SerializeField] private Transform _maxPosTransform;

        [Header("Dragging")]
        [Tooltip("The minimum 'distance' between the origin and the current touch position to be considered as a drag")]
        [SerializeField] private float _minDeltaToCancelInteraction = 25f;
        [SerializeField] private float _panSpeed = 8f;
        /// <summary>
        /// Used as a lerp factor scaled by deltaTime; at 0.8 and 0.02 s per frame the previous
        /// speed keeps only 1.6% weight, so inertia follows the latest drag closely.
        /// </summary>
        [SerializeField] private float _inertiaFilterStrength = 0.8f;
        /// <summary>
        /// Decay rate of coasting speed; at 5 and 0.02 s per frame about 10% of the speed is lost
        /// each frame while no finger is down.
        /// </summary>
        [SerializeField] private float _inertiaDrag = 5f;

        [Header("Layers")]
        [SerializeField] private LayerMask _defaultLayer;
        [SerializeField] private LayerMask _tutorialLayer;

        [Header("Automatic Camera Movement")]
        [Tooltip("Horizontal = distance in world units\n" +
            "Vertical = movement delay in seconds")]
        [SerializeField] private AnimationCurve _delayAndDistanceCurve;
        private bool _isAutoPanEnabled;

        private Vector2 _touchOrigin;
        private Vector2 _lastMoveSpeed;
        /// <summary>
        /// Set after a touch ends, is cancelled, lands on UI or is interrupted by an auto-pan; only
        /// a frame with no touches clears it.
        /// </summary>
        private bool _mustWaitZeroTouch;

        private RaycastHit _hit;
        private IHomeScreenInteractable _target;

        private TimeBasedSmoothedStep _xPositionSmoothedStep = new TimeBasedSmoothedStep();

        /// <summary>
        /// Reused buffer, so only the first touch is read each frame.
        /// </summary>
        private TouchData[] _touches = new TouchData[1]; //Array of 1 as we don't support multi-touch
        
        private TutorialFacade _tutorialFacade;

        private void Awake()
        {
            MessageRouter.AddListener<CentralizeCameraMessage>(OnCentralizeCameraMessage);
        }

        private void Start()
        {
            _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            MessageRouter.AddListener<SetInputMessage>(InputChanged);
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<CentralizeCameraMessage>(OnCentralizeCameraMessage);
            MessageRouter.RemoveListener<SetInputMessage>(InputChanged);
        }

        /// <summary>
        /// Clears inertia and any focused target before the pan starts, and requires the finger to
        /// lift first, so an ongoing drag cannot fight the automatic movement.
        /// </summary>
        private void OnCentralizeCameraMessage(CentralizeCameraMessage msg)
        {
            _mustWaitZeroTouch = true;
            _lastMoveSpeed = Vector3.zero;

            CancelInteraction();

            float clampedXPosition = Mathf.Clamp(
                msg.WorldPos.x,
                _minPosTransform.position.x,
                _maxPosTransform.position.x);
            float distanceNorm = Mathf.Abs(clampedXPosition - _cameraParent.position.x);
            float duration = _delayAndDistanceCurve.Evaluate(distanceNorm);
            _xPositionSmoothedStep.SetValue(_cameraParent.position.x, clampedXPosition, duration);
            _isAutoPanEnabled = true;
        }

        private void InputChanged(SetInputMessage messageObject)
        {
            gameObject.SetActive(messageObject.Input == Transition.InputSystem.HomeInput);
        }

        private void Update()
        {
            // While auto-panning, the touch logic below is skipped completely; the frame that
            // finishes the pan falls through to normal input handling.
            if (_isAutoPanEnabled)
            {
                Vector3 newPos = _cameraParent.position;
                newPos.x = _xPositionSmoothedStep.GetValue();
                _cameraParent.position = newPos;

                if (!_xPositionSmoothedStep.Finished())
                {
                    return;
                }
                _isAutoPanEnabled = false;
            }

            if (InputHelper.GetTouchData(ref _touches, -1) > 0)
            {
                switch (_touches[0].Phase)
                {
                    case TouchPhase.Began:
                        OnTouchBegan(_touches[0]);
                        break;
                    case TouchPhase.Moved:
                        OnTouchMoved(_touches[0]);
                        break;
                    // Release first delivers a possible click, then blocks input until the next
                    // frame with no touches.
                    case TouchPhase.Ended:
                        OnTouchEnded();
                        _mustWaitZeroTouch = true;
                        break;
                    case TouchPhase.Canceled:
                        CancelInteraction();
                        _mustWaitZeroTouch = true;
                        break;
                }
            }
            else
            {
                // With no touch, the camera coasts on the remembered speed as it decays, and
                // Translate zeroes the speed when it hits a bound.
                _mustWaitZeroTouch = false;
                _lastMoveSpeed = Vector2.Lerp(_lastMoveSpeed, Vector2.zero, _inertiaDrag * Time.deltaTime);
                Translate(_lastMoveSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// Records the start point for the drag threshold and resets inertia, then focuses the 3D
        /// object under the finger, if any.
        /// </summary>
        private void OnTouchBegan(TouchData touchData)
        {
            if (_mustWaitZeroTouch)
            {
                return;
            }

            _touchOrigin = touchData.Position;
            _lastMoveSpeed = Vector3.zero;

            // Before the tutorial is completed the UI check is skipped and only _tutorialLayer
            // objects can be hit.
            var tutorialCompleted = _tutorialFacade.IsTutorialCompleted();
            
            if (tutorialCompleted && EventSystemUtils.IsPointerOverUIObject(_touchOrigin, true))
            {
                _mustWaitZeroTouch = true;
                return;
            }

            var ray = _homeScreenCamera.ScreenPointToRay(_touchOrigin);
            var clickLayer = tutorialCompleted ? _defaultLayer.value : _tutorialLayer.value;
            
            if (!Physics.Raycast(ray, out _hit, Mathf.Infinity, clickLayer))
            {
                return;
            }

            var go = _hit.transform.gameObject;

            _target = go.GetComponent<IHomeScreenInteractable>();
            if (_target != null)
            {
                _target.NotifyFocus();
            }
        }

        /// <summary>
        /// Dragging is disabled until the tutorial is completed, so touches in the tutorial can
        /// only tap.
        /// </summary>
        private void OnTouchMoved(TouchData touchData)
        {
            if (_mustWaitZeroTouch || !_tutorialFacade.IsTutorialCompleted())
            {
                return;
            }

            // Check if target needs to be unfocused
            if (_target != null)
            {
                // Once the finger moves past the threshold from its start, the touch counts as a
                // drag and the target loses focus, so release will not click it.
                float squareDistance = (touchData.Position - _touchOrigin).sqrMagnitude;
                if (squareDistance >= _minDeltaToCancelInteraction * _minDeltaToCancelInteraction)
                {
                    CancelInteraction();
                }
            }

            // Map screenspace to worldspace and drag it
            Vector3 worldSpacePrev = ScreenToWorldPos(touchData.Position - touchData.DeltaPosition);
            Vector3 worldSpaceCurr = ScreenToWorldPos(touchData.Position);
            Vector3 worldSpaceDelta = (worldSpaceCurr - worldSpacePrev);
            Vector2 moveDelta = new Vector2(worldSpaceDelta.x * _panSpeed, 0);
            Translate(moveDelta);

            // Apply Lerp Filter to give the dragging a little bit of inertia
            _lastMoveSpeed = Vector2.Lerp(
                moveDelta / Time.deltaTime,
                _lastMoveSpeed,
                _inertiaFilterStrength * Time.deltaTime);
        }

        private void OnTouchEnded()
        {
            if (_target != null)
            {
                // A click is delivered only when SpamBlocker allows it, and that delivery arms the
                // blocker; otherwise the target just loses focus.
                if (SpamBlocker.IsSpamFree())
                {
                    SpamBlocker.BlockSpam();
                    _target.NotifyClick();
                    _target = null;
                }
                else
                {
                    CancelInteraction();
                }
            }
        }

        /// <summary>
        /// Subtracts the delta, so the camera moves opposite to the finger and the scene appears to
        /// follow the drag.
        /// </summary>
        private void Translate(Vector2 deltaPosition)
        {
            Vector3 pos = _cameraParent.position - new Vector3(deltaPosition.x, 0.0f, 0.0f);
            // Out-of-range moves are not stopped at the edge: the camera keeps its current x,
            // clamped into bounds, and inertia is zeroed; with bounds -5..5, x 4.8 and delta -0.5
            // the result 5.3 is rejected and x stays 4.8.
            if (pos.x < _minPosTransform.position.x || pos.x > _maxPosTransform.position.x)
            {
                _lastMoveSpeed = Vector3.zero;
                pos.x = Mathf.Clamp(_cameraParent.position.x, _minPosTransform.position.x, _maxPosTransform.position.x);
            }

            _cameraParent.position = pos;
        }

        /// <summary>
        /// Returns the point one world unit along the camera ray through the screen position.
        /// </summary>
        private Vector3 ScreenToWorldPos(Vector2 screenPos)
        {
            var ray = _homeScreenCamera.ScreenPointToRay(screenPos);
            return ray.origin + ray.direction;
        }

        private void CancelInteraction()
        {
            if (_target == null)
            {
                return;
            }

            _target.NotifyLostFocus();
            _target = null;
        }

        /// <summary>
        /// Editor-only drawing of the two pan bounds, their forward direction, and the line between
        /// them.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (_minPosTransform == null ||
                _maxPosTransform == null ||
                _cameraParent == null)
            {
                return;
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(_minPosTransform.position, 0.25f);
            Gizmos.DrawLine(_minPosTransform.position, _minPosTransform.position + _cameraParent.forward * 2.0f);

            Gizmos.DrawWireSphere(_maxPosTransform.position, 0.25f);
            Gizmos.DrawLine(_maxPosTransform.position, _maxPosTransform.position + _cameraParent.forward * 2.0f);

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(_minPosTransform.transform.position, _maxPosTransform.transform.position);
        }
    }
}
