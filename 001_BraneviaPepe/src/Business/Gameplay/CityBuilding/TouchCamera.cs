/*
 * Drives a city camera rig from MessageRouter events. Pan, zoom/rotate, focus, move-to and lock
 * messages either move PanObject or change target values, and Update applies inertia, eases zoom
 * back toward its default and animates move-to transitions. PanObject carries the ground position
 * and the pitch/yaw, while ZoomObject's local z and the camera's field of view follow the smoothed
 * CurrentZoom through the animation curves. The pan bounds change with zoom, and most changes end
 * by broadcasting one reused EventCameraUpdate.
 */
using System;
using Branevia.Messaging;
using JetBrains.Annotations;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using UnityEngine.Serialization;

namespace  Branevia.Pepe.Business.Gameplay.CityBuilding
{
    using UnityEngine;

    public class TouchCamera : MonoBehaviour
    {
        [Header("Camera Settings")] [SerializeField] [FormerlySerializedAs("TargetCamera")]
        [UsedImplicitly]
        private Camera _targetCamera;

        public Camera TargetCamera
        {
            get { return _targetCamera; }
        }

        [Header("Pan Settings")] [Range(1.0f, 10f)]
        public float PanSpeed = 5.0f;

        public float InertiaDrag = 0.7f;
        /// <summary>
        /// Weight per second toward the previous velocity when a new drag delta is blended in, so
        /// small values let inertia follow the latest drag almost entirely.
        /// </summary>
        public float InertiaFilterStrength = .4f;
        [Range(0, 1f)] public float ZoomDefaultValue = .75f;
        public AnimationCurve ZoomZCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
        [Range(0, 5f)] public float ZoomZDrag = .5f;

        /// <summary>
        /// Each pan range pair holds a bound at zoom 1 in x and at zoom 0 in y. UpdatePanRange
        /// interpolates between them into _mPanXRange and _mPanZRange, which are in this
        /// transform's local space.
        /// </summary>
        public Vector2 PanMinXRange;
        public Vector2 PanMaxXRange;
        private Vector2 _mPanXRange;
        public Vector2 PanMinZRange;
        public Vector2 PanMaxZRange;
        private Vector2 _mPanZRange;
        private Vector2 _mLastMoveSpeed;
        public Transform PanObject;

        [Space] public AnimationCurve ZoomAngleCurve = AnimationCurve.Linear(0.0f, 25.0f, 1.0f, 40.0f);
        [Space] public AnimationCurve ZoomFovCurve = AnimationCurve.Linear(0.0f, 10.0f, 1.0f, 40.0f);

        [Header("Zoom Settings")] public float ZoomSpeed;
        public float ZoomFilterStrength;
        [Range(0, 1f)] public float MaxZoom = .3f;

        public Transform ZoomObject;
        [Tooltip("Number of seconds before adjust to Default")]
        public float WaitSecsToAdjust;

        [Header("Rotation Settings")] public float AngleSpeed;
        public float AngleFilterStrength;
        public AnimationCurve AngleRotationCurve = AnimationCurve.Linear(0.0f, -15.0f, 1.0f, 15.0f);

        [Header("World Distortion Settings")] public AnimationCurve WorldDistortionA =
            AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.1f);

        public AnimationCurve DistortionPlaneScale = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 2f);

        private Transform _mTransform;
        private bool _canReceiveInput = true;
        private bool _canReceiveZoom = true;
        private bool _canReceiveMove = true;
        public static TouchCamera TouchCameraInst;

        public float CurrentZoom { get; private set; }
        public float CurrentAngle { get; private set; }

        /// <summary>
        /// One instance is reused for every broadcast, so a listener that keeps the object sees
        /// later values overwrite earlier ones.
        /// </summary>
        private EventCameraUpdate _evtCameraUpdate;

        private float _mTargetZoom;
        private float _mTargetAngle;

        private Vector3 _moveToPos;
        private Vector3 _moveToStartPos;
        private bool _moveToActivated;
        private float _moveToProgress;
        /// <summary>
        /// Move-to progress grows by 3 per second, so Lerp reaches the target after about a third
        /// of a second.
        /// </summary>
        private const float _moveToProgressMultiplier = 3;

        private float _waitToCameraAdjust;

        private Vector3 _defaultPanPosition;
        private Vector3 _defaultZoomPosition;

        /// <summary>
        /// Restores the positions captured in Start and resets zoom to 1 and angle to 0.5.
        /// Rotation, field of view and pan bounds follow on the next UpdateRotationZoom call.
        /// </summary>
        public void ResetToDefault()
        {
            PanObject.transform.localPosition = _defaultPanPosition;
            ZoomObject.transform.localPosition = _defaultZoomPosition;
            CurrentZoom = _mTargetZoom = 1f;
            CurrentAngle = _mTargetAngle = 0.5f;
            _mLastMoveSpeed = Vector2.zero;
        }

        private void Awake()
        {
            TouchCameraInst = this;
        }

        private void Start()
        {
            _defaultPanPosition = PanObject.transform.localPosition;
            _defaultZoomPosition = ZoomObject.transform.localPosition;
            CurrentZoom = _mTargetZoom = 1f;
            CurrentAngle = _mTargetAngle = 0.5f;
            // ClampPosition needs this transform and SendCameraUpdateEvent needs the event object,
            // so both are set before the first UpdateRotationZoom below.
            _mTransform = GetComponent<Transform>();

            _canReceiveInput = true;

            _evtCameraUpdate = new EventCameraUpdate();

            _evtCameraUpdate.ZoomDefault = ZoomDefaultValue;

            UpdateRotationZoom();

            MessageRouter.AddListener<EventMove>(OnMove);
            MessageRouter.AddListener<EventMoveConstant>(OnMoveConstant);
            MessageRouter.AddListener<EventRotateAndZoom>(OnZoomRotate);
            MessageRouter.AddListener<EventZoomTo>(OnZoomTo);
            MessageRouter.AddListener<EventFocus>(OnFocus);

            MessageRouter.AddListener<EventLockCameraInput>(OnLockCameraInput);
            MessageRouter.AddListener<EventMoveTo>(OnMoveTo);
            MessageRouter.AddListener<EventLockCameraMovement>(HandleLockCameraMovement);
            MessageRouter.AddListener<EventLockCameraZoom>(HandleLockCameraZoom);

            MessageRouter.AddListener<Branevia.Pepe.Business.Gameplay.HomeScreen.Transition.SetInputMessage>(HanldeInputMessage);
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<EventMove>(OnMove);
            MessageRouter.RemoveListener<EventMoveConstant>(OnMoveConstant);
            MessageRouter.RemoveListener<EventRotateAndZoom>(OnZoomRotate);
            MessageRouter.RemoveListener<EventZoomTo>(OnZoomTo);
            MessageRouter.RemoveListener<EventFocus>(OnFocus);

            MessageRouter.RemoveListener<EventLockCameraInput>(OnLockCameraInput);
            MessageRouter.RemoveListener<EventMoveTo>(OnMoveTo);
            MessageRouter.RemoveListener<EventLockCameraMovement>(HandleLockCameraMovement);
            MessageRouter.RemoveListener<EventLockCameraZoom>(HandleLockCameraZoom);
            MessageRouter.RemoveListener<Branevia.Pepe.Business.Gameplay.HomeScreen.Transition.SetInputMessage>(HanldeInputMessage);

        }

        private void HanldeInputMessage(Branevia.Pepe.Business.Gameplay.HomeScreen.Transition.SetInputMessage obj)
        {
            // Disabling stops Update, which holds inertia, zoom drift and move-to, but the router
            // handlers still run because enabled only affects Unity callbacks.
            this.enabled = obj.Input == Branevia.Pepe.Business.Gameplay.HomeScreen.Transition.InputSystem.CityInput;
        }

        private void HandleLockCameraMovement(Business.Gameplay.CityBuilding.Events.EventLockCameraMovement evt)
        {
            _canReceiveMove = !evt.Lock;
        }

        private void HandleLockCameraZoom(Business.Gameplay.CityBuilding.Events.EventLockCameraZoom evt)
        {
            _canReceiveZoom = !evt.Lock;
        }

        private void OnLockCameraInput(EventLockCameraInput evt)
        {
            // Unlocking also returns the zoom target to ZoomDefaultValue. OnZoomTo itself is not
            // gated by the lock flags.
            _canReceiveInput = !evt.isLocked;
            if (_canReceiveInput)
            {
                OnZoomTo(new EventZoomTo() {zoom = ZoomDefaultValue});
            }
        }
        /// <summary>
        /// Intersects the screen ray with the ground plane y = 0 by scaling the direction by
        /// origin.y / |direction.y|. For example, origin y 10 and direction (0, -0.5, 0.866) give a
        /// scale of 20 and a point 17.32 ahead in z.
        /// </summary>
        private Vector3 ScreenToWorldPos(Vector2 screenPos)
        {
            Ray hitRay = TargetCamera.ScreenPointToRay(screenPos);
            if (Math.Abs(hitRay.direction.y) > 0.001f)
            {
                return hitRay.origin + hitRay.direction/Mathf.Abs((hitRay.direction.y)) * hitRay.origin.y;
            }

            return hitRay.origin + hitRay.direction / 0.001f * hitRay.origin.y;
        }

        private void OnMove(EventMove pEvt)
        {
            if (!_canReceiveInput || !_canReceiveMove)
                return;

            // Taking the world delta between the previous and current finger ground points keeps
            // the dragged ground under the finger at any zoom or pitch.
            Vector3 posA = ScreenToWorldPos(pEvt.ScreenPos - pEvt.ScreenDelta);
            Vector3 posB = ScreenToWorldPos(pEvt.ScreenPos);
            Vector3 worldDelta = posB - posA;

            Vector2 deltaPosMoved = new Vector2(worldDelta.x * PanSpeed, worldDelta.z * PanSpeed);

            Translate(deltaPosMoved);
            // Lerps from the new velocity toward the old one by InertiaFilterStrength * deltaTime.
            // At 0.4 and 60 fps, t is about 0.0067, so the new velocity dominates.
            _mLastMoveSpeed = Vector2.Lerp(deltaPosMoved/Time.deltaTime, _mLastMoveSpeed,
                InertiaFilterStrength * Time.deltaTime);

            SendCameraUpdateEvent();
        }

        private void OnMoveConstant(EventMoveConstant pEvt)
        {
            // Unlike OnMove, this applies the world delta directly and ignores the lock flags.
            Translate(pEvt.WorldDelta);
            _mLastMoveSpeed = Vector2.Lerp(pEvt.WorldDelta / Time.deltaTime, _mLastMoveSpeed,
                InertiaFilterStrength * Time.deltaTime);

            SendCameraUpdateEvent();
        }

        private void OnMoveTo(EventMoveTo pEvt)
        {
            _moveToStartPos = PanObject.transform.localPosition;
            _moveToPos = new Vector3(pEvt.position.x, 0, pEvt.position.y);
            _moveToProgress = 0;
            _moveToActivated = true;
        }

        private void OnFocus(EventFocus pEvt)
        {
            // Focus deltas are scaled by PanSpeed, and inertia is cleared so the rig does not keep
            // sliding afterwards.
            Translate(pEvt.InchDelta * PanSpeed);
            _mLastMoveSpeed = Vector3.zero;
        }

        private void OnZoomRotate(EventRotateAndZoom pEvt)
        {
            if (!_canReceiveInput || !_canReceiveZoom)
                return;

            // The pinch amount is scaled by ZoomSpeed and clamped to [MaxZoom, 1]. The wait timer
            // then restarts, holding off the drift back to the default zoom for WaitSecsToAdjust
            // seconds.
            _mTargetZoom += pEvt.ZoomAmount * ZoomSpeed;

            _mTargetZoom = Mathf.Clamp(_mTargetZoom, MaxZoom, 1f);

            _waitToCameraAdjust = WaitSecsToAdjust;
            UpdateRotationZoom();
        }

        private void OnZoomTo(EventZoomTo pEvt)
        {
            _mTargetZoom = pEvt.zoom;

            _waitToCameraAdjust = WaitSecsToAdjust;
            UpdateRotationZoom();
        }

        private void UpdatePanRange()
        {
            // Bounds interpolate with 1 - CurrentZoom. At zoom 1 they use the x components of the
            // range vectors, and at zoom 0.3 they sit 70% of the way to the y components.
            float delta = 1 - CurrentZoom;

            _mPanXRange = new Vector2(Mathf.Lerp(PanMinXRange.x, PanMinXRange.y, delta),
                Mathf.Lerp(PanMaxXRange.x, PanMaxXRange.y, delta));
            _mPanZRange = new Vector2(Mathf.Lerp(PanMinZRange.x, PanMinZRange.y, delta),
                Mathf.Lerp(PanMaxZRange.x, PanMaxZRange.y, delta));
        }

        private Vector3 ClampPosition(Vector3 pTargetPosition)
        {
            Vector3 position = Vector3.zero;

            Vector3 pos = _mTransform.InverseTransformPoint(pTargetPosition);

            position.x = Mathf.Clamp(pos.x, _mPanXRange.x, _mPanXRange.y);

            position.z = Mathf.Clamp(pos.z, _mPanZRange.x, _mPanZRange.y);

            position = _mTransform.TransformPoint(position);
            position.y = 0f;
            return position;
        }

        private void UpdateRotationZoom()
        {
            // Each call moves CurrentZoom and CurrentAngle one filtered step toward their targets,
            // so a handler that calls it in the same frame as Update adds an extra step.
            _mTargetZoom = Mathf.Clamp01(_mTargetZoom);
            _mTargetAngle = Mathf.Clamp01(_mTargetAngle);

            CurrentZoom = Mathf.Lerp(CurrentZoom, _mTargetZoom, ZoomFilterStrength * Time.deltaTime);
            CurrentAngle = Mathf.Lerp(CurrentAngle, _mTargetAngle, AngleFilterStrength * Time.deltaTime);

            ZoomObject.localPosition = new Vector3(0f, 0f, ZoomZCurve.Evaluate(CurrentZoom));
            // Pitch comes from zoom (25 to 40 degrees on the default curve) and yaw from angle.
            // The angle 0.5 gives 0 yaw on the default curve.
            PanObject.localRotation = Quaternion.Euler(ZoomAngleCurve.Evaluate(CurrentZoom),
                AngleRotationCurve.Evaluate(CurrentAngle), 0f);

            TargetCamera.fieldOfView = ZoomFovCurve.Evaluate(CurrentZoom);
            // The pan bounds change with zoom, so the position is re-clamped after they are
            // recomputed.
            UpdatePanRange();
            PanObject.position = ClampPosition(PanObject.position);
            SendCameraUpdateEvent();
        }

        private void Translate(Vector2 pDeltaPosition)
        {
            PanObject.position = ClampPosition(PanObject.position - new Vector3(pDeltaPosition.x, 0, pDeltaPosition.y));
            SendCameraUpdateEvent();
        }

        private void Focus(Vector3 position)
        {
            PanObject.position = ClampPosition(position);
        }

        /// <summary>
        /// Predicts the next zoom step without applying it. ZoomObject's z was last set from
        /// ZoomZCurve(CurrentZoom), so with the decreasing default curve this is true while that
        /// step would lower CurrentZoom and the result stays above ZoomDefaultValue.
        /// </summary>
        private bool RevertingToDefault()
        {
            _mTargetZoom = Mathf.Clamp01(_mTargetZoom);
            float crntZoom = Mathf.Lerp(CurrentZoom, _mTargetZoom, ZoomFilterStrength * Time.deltaTime);

            return ZoomObject.localPosition.z < ZoomZCurve.Evaluate(crntZoom) && crntZoom > ZoomDefaultValue;
        }

        private void Update()
        {
            // While any finger is down, inertia, zoom drift, smoothing and the move-to animation
            // all pause.
            if (Input.touchCount > 0)
                return;

            // Velocity decays by InertiaDrag * deltaTime each frame, about 1.2% at 0.7 and 60 fps,
            // and what remains is applied as this frame's pan.
            _mLastMoveSpeed = Vector2.Lerp(_mLastMoveSpeed, Vector2.zero, InertiaDrag * Time.deltaTime);
            Translate(_mLastMoveSpeed * Time.deltaTime);


            if (_mTargetZoom > ZoomDefaultValue)
            {
                // Only targets above the default drift down. For example, target 1, default 0.75,
                // ZoomZDrag 0.5 and deltaTime 0.02 give 0.9975 after one frame.
                _mTargetZoom = Mathf.Lerp(_mTargetZoom, ZoomDefaultValue, ZoomZDrag * Time.deltaTime);
            }

            if (RevertingToDefault())
            {
                // During the drift back, the smoothing step is held until the timer set by the
                // last zoom event runs out. Any other zoom change is applied at once.
                if (_waitToCameraAdjust > 0)
                {
                    _waitToCameraAdjust -= Time.deltaTime;
                }
                else
                {
                    UpdateRotationZoom();
                }
            }
            else
            {
                UpdateRotationZoom();
            }

            if (_moveToActivated)
            {
                // Move-to writes the position after the clamping above, so its target is not held
                // to the pan bounds and it overrides this frame's inertia pan.
                PanObject.transform.position = Vector3.Lerp(_moveToStartPos, _moveToPos, _moveToProgress);
                // Lerp clamps progress to 1, so the position reaches the target exactly once
                // progress passes 1, and the end event is raised once.
                if (_moveToPos == PanObject.transform.position)
                {
                    _moveToActivated = false;
                    MessageRouter.RaiseMessage(new EventMoveToEnded());
                }
                else
                {
                    _moveToProgress += Time.deltaTime * _moveToProgressMultiplier;
                }
            }
        }

        private void SendCameraUpdateEvent()
        {
            _evtCameraUpdate.Zoom = CurrentZoom;
            _evtCameraUpdate.Position = PanObject.position;
            _evtCameraUpdate.Rotation = PanObject.localRotation;

            MessageRouter.RaiseMessage(_evtCameraUpdate);
        }
    }
}
