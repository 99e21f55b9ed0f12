/*
 * Base view model for a floating notification over a city item, binding its name, status,
 * countdown text, visibility and clickability. Subclasses set the entity id, then call
 * SetNotification, ScheduleNotification or RemoveNotification. These cancel or queue scheduler
 * actions keyed by the entity id, and all of them refresh the bindings through UpdateData. Update
 * scales, lifts and tilts the item with the touch camera's zoom and angle, and refreshes the
 * countdown text from server time. Camera-active and input-mode messages switch the world canvas
 * and raycaster on and off.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using JetBrains.Annotations;
using Branevia.Pepe.Misc;
using UnityEngine;
using UnityEngine.UI;
using ServiceFactory = Frictionless.ServiceFactory;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    /// <summary>
    /// Payload consumed by UpdateData; TargetTime is an absolute server time in milliseconds, with
    /// 0 meaning no countdown.
    /// </summary>
    public class CityEventStatusMessage
    {
        public string   Id;
        public Transform Anchor;
        public long     TargetTime;
        public ECityEventAction Action;
        public ECityEventStatus Status;
        public Action OnClick;
    }

    public abstract class CityEventStatusItem : ViewModel
    {
        [UsedImplicitly] public PropertyBinding<string>        GameItemName;
        [UsedImplicitly] public PropertyBinding<ECityEventStatus>            EventType;
        [UsedImplicitly] public PropertyBinding<string>        RemainingTime;
        [UsedImplicitly] public PropertyBinding<bool>          NotificationReady;
        [UsedImplicitly] public PropertyBinding<bool> CanClick;

        /// <summary>
        /// Vertical offset range lerped by zoom in Update; the result is never below the parent
        /// collider's height.
        /// </summary>
        [SerializeField] private float  _maxY;
        [SerializeField] private float  _minY;
        [SerializeField] private Canvas _worldCanvas;
        [SerializeField] private GraphicRaycaster _graphicRaycaster;

        private CityEventStatusMessage _data;
        private bool _hasTime;
        protected string _entityItemId;
        /// <summary>
        /// Real time of the last countdown refresh, used to throttle it to _refreshInterval
        /// seconds.
        /// </summary>
        private float  _lastTime;
        /// <summary>
        /// Local scale captured in Start; zoom multiplies this base rather than the current scale,
        /// so changes don't compound.
        /// </summary>
        private Vector3 _scale;
        private float                 _zoom;
        private Quaternion            _rotation = Quaternion.identity;
        private BoxCollider            _collider;
        /// <summary>
        /// When false, the rotation is computed only while it is still identity and is then kept.
        /// </summary>
        public bool RealtimeUpdate = true;

        private const float _refreshInterval = 0.9f;
        private const string _schedulerTag = "city_builder_notification";

        #region MonoBehaviour Functions

        protected virtual void OnDestroy()
        {
            Messaging.MessageRouter.RemoveListener<MainCameraActiveValueChanged>(OnMainCameraActiveValueChanged);
            Messaging.MessageRouter.RemoveListener<SetInputMessage>(UpdateInput);
        }

        protected virtual void Start()
        {
            _scale = transform.localScale;
            _collider = GetComponentInParent<BoxCollider>();

            Messaging.MessageRouter.AddListener<MainCameraActiveValueChanged>(OnMainCameraActiveValueChanged);
            Messaging.MessageRouter.AddListener<SetInputMessage>(UpdateInput);

            InitializeCanvasAndGraphicRaycaster();
        }

        private void UpdateInput(SetInputMessage obj)
        {
            // Disabling the component also stops Unity from calling Update, so the countdown and
            // camera following pause outside city input.
            enabled = obj.Input == InputSystem.CityInput;
            SetCanvasAndGraphicRaycasterEnabled(enabled);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// A null message leaves every binding as it was. The item name is looked up once, while
        /// the binding is still empty. A countdown runs only when TargetTime is positive, and the
        /// remaining-time text is cleared until Update fills it.
        /// </summary>
        protected virtual void UpdateData(CityEventStatusMessage msg)
        {
            _data = msg;

            if (_data != null)
            {
                if (string.IsNullOrEmpty(GameItemName.Value))
                {
                    var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
					var gameItem = gameItemFacade.GetGameItemById(_entityItemId, GameItemType.Unknown);
                    GameItemName.Value = gameItem.Name;
                }

                EventType.Value = _data.Status;
                RemainingTime.Value = string.Empty;
                NotificationReady.Value = true;
                _hasTime = _data != null && _data.TargetTime > 0;

                CanClick.Value = true;
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            if (TouchCamera.TouchCameraInst == null || !TouchCamera.TouchCameraInst.TargetCamera.enabled)
            {
                return;
            }
            //zoom
            if (TouchCamera.TouchCameraInst != null)
            {
                if (!Mathf.Approximately(_zoom, TouchCamera.TouchCameraInst.CurrentZoom))
                {
                    _zoom = TouchCamera.TouchCameraInst.CurrentZoom;
                    // Scale grows linearly with zoom from the base captured in Start; zoom 0
                    // shrinks the item to zero size.
                    transform.localScale = _scale * _zoom;
                    if (_collider != null)
                    {
                        // Example with _minY 1, _maxY 3 and zoom 0.5: the lerp gives 2, and a
                        // collider height of 2.5 raises it to 2.5.
                        transform.localPosition = new Vector3(transform.localPosition.x,
                                                              Mathf.Max(Mathf.Lerp(_minY,
                                                                                   _maxY,
                                                                                   _zoom),
                                                                        _collider.size.y),
                                                              transform.localPosition.z);
                    }
                }

                //rotation
                if (RealtimeUpdate || _rotation == Quaternion.identity)
                {
                    // Pitch comes from the zoom curve and yaw from the angle curve, both owned by
                    // the touch camera.
                    _rotation =
                            Quaternion.Euler(TouchCamera.TouchCameraInst.ZoomAngleCurve.Evaluate(_zoom),
                                             TouchCamera.TouchCameraInst.AngleRotationCurve.Evaluate(TouchCamera.TouchCameraInst.CurrentAngle),
                                             0);
                    transform.rotation = _rotation;
                }
            }

            // Throttled by real time, so the text updates about once per 0.9 s whatever the time
            // scale.
            if (_hasTime && Time.realtimeSinceStartup - _lastTime > _refreshInterval)
            {
                var facade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
                var milliseconds = _data.TargetTime - facade.ServerTime();
                if (milliseconds > 0)
                {
                    var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
                    // Seconds are truncated: 61,500 ms gives 61 s, while 800 ms gives 0 and an
                    // empty label.
                    var seconds = (int) (milliseconds / 1000f);
                    RemainingTime.Value = seconds > 0 ? TimeFormat.FormatTime(seconds, localization) : string.Empty;
                }
                else
                {
                    // Once the target passes, the countdown stops and the last text shown stays in
                    // place.
                    _hasTime = false;
                }

                _lastTime = Time.realtimeSinceStartup;
            }
        }

        #endregion

        #region Subclass Functions

        public virtual void SetEntityItemId(string itemId)
        {
            _entityItemId = itemId;          
        }
        
        #endregion

        #region Event Functions

        public void OnClick()
        {
            // Clicks are ignored unless the touch camera is enabled and only the city builder UI
            // state is showing.
            if (TouchCamera.TouchCameraInst == null || !TouchCamera.TouchCameraInst.TargetCamera.enabled
                || !UIManagerUtils.IsAtCityBuilderUIStateOnly())
            {
                return;
            }

            if (_data != null)
            {
                _data.OnClick?.Invoke();
            }
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// optionalTimer is in seconds. A value of 1 or more becomes an absolute server-time
        /// target, e.g. 90.5 gives ServerTime() + 90500; smaller values give 0 and no countdown.
        /// Unless ignoreScheduling is set, any pending scheduled notification for this entity is
        /// cancelled first, so ScheduleNotification must be called after this, not before.
        /// </summary>
        public void SetNotification(ECityEventStatus status, double optionalTimer, Action onClick, bool ignoreScheduling = false)
        {
            var facade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

            if (!ignoreScheduling)
            {
                var scheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
                scheduler.CancelScheduledActions(_entityItemId, _schedulerTag);
            }

            UpdateData(new CityEventStatusMessage {
                Action = ECityEventAction.AddNotification,
                Status = status,
                OnClick = onClick,
                TargetTime = optionalTimer >= 1 ? facade.ServerTime() + (int) (optionalTimer * 1000) : 0
            });
        }

        /// <summary>
        /// Hides the notification and cancels pending scheduled ones, but keeps _data and its click
        /// callback.
        /// </summary>
        public void RemoveNotification()
        {
            var scheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
            scheduler.CancelScheduledActions(_entityItemId, _schedulerTag);
            NotificationReady.Value = false;
        }

        /// <summary>
        /// After waitMilliseconds / 1000 seconds, replaces the data with a status that has no
        /// countdown. It uses the same key and tag that SetNotification and RemoveNotification
        /// cancel.
        /// </summary>
        public void ScheduleNotification(ECityEventStatus status, long waitMilliseconds, Action onClick)
        {
            var scheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
            scheduler.ScheduleAction(_entityItemId, _schedulerTag, waitMilliseconds / 1000d, () => UpdateData( new CityEventStatusMessage {
                Action = ECityEventAction.AddNotification,
                Status = status,
                OnClick = onClick,
                TargetTime = 0
            }));
        }

        #endregion

        /// <summary>
        /// Falls back to components on this GameObject when none are assigned. Without a canvas or
        /// touch camera it logs and leaves visibility unchanged. Otherwise the canvas renders
        /// through the touch camera and starts visible only if that camera is active and enabled.
        /// </summary>
        private void InitializeCanvasAndGraphicRaycaster()
        {
            if (_graphicRaycaster == null)
            {
                _graphicRaycaster = GetComponent<GraphicRaycaster>();
                if (_graphicRaycaster == null)
                {
                    Debug.LogErrorFormat("[CityEventStatusItem] Start(): GetComponent<GraphicRaycaster>() failed. _graphicRaycaster is null in '{0}'", this.gameObject.name);
                }
            }
            if (_worldCanvas == null)
            {
                _worldCanvas = GetComponent<Canvas>();
                if (_worldCanvas == null)
                {
                    Debug.LogErrorFormat("[CityEventStatusItem] Start(): GetComponent<Canvas>() failed. _worldCanvas is null in '{0}'", this.gameObject.name);
                    return;
                }
            }
            if (TouchCamera.TouchCameraInst == null)
            {
                Debug.LogErrorFormat("[CityEventStatusItem] Start(): TouchCamera.TouchCameraInst is null in '{0}'", this.gameObject.name);
                return;
            }

            _worldCanvas.worldCamera = TouchCamera.TouchCameraInst.TargetCamera;
            SetCanvasAndGraphicRaycasterEnabled(_worldCanvas.worldCamera.isActiveAndEnabled);
        }

        private void OnMainCameraActiveValueChanged(MainCameraActiveValueChanged obj)
        {
            SetCanvasAndGraphicRaycasterEnabled(obj.ActiveValue);
        }

        /// <summary>
        /// Only writes when the value differs; either component may be missing.
        /// </summary>
        private void SetCanvasAndGraphicRaycasterEnabled(bool enabledValue)
        {
            if (_worldCanvas != null && _worldCanvas.enabled != enabledValue)
            {
                _worldCanvas.enabled = enabledValue;
            }
            if (_graphicRaycaster != null && _graphicRaycaster.enabled != enabledValue)
            {
                _graphicRaycaster.enabled = enabledValue;
            }
        }
    }
}
