/*
 * Drives the home-screen alliance slot: its localized, upper-cased label, a notification badge for
 * alliance members, and a countdown for the current alliance event. Unlock state comes from the
 * inventory feature check and is cached once true; while locked, the slot waits for a
 * feature-unlock message to switch its label. Alliance and live-ops update messages re-evaluate
 * which event to show. LateUpdate refreshes the timer text every frame and falls back to the
 * default label when the countdown reaches zero. A click opens the alliance UI state when unlocked
 * and a message box otherwise.
 */
using System;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Assets.source.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Alliance
{
    public class HomeScreenAllianceSlot : BaseHomeScreenSlot
    {
        /// <summary>
        /// Localization keys, passed to LocalizationService before display.
        /// </summary>
        [SerializeField] private string _lockedLabel = "alliance_slot_locked_loc_key";
        [SerializeField] private string _unlockedLabel = "alliance_loc_key";
        /// <summary>
        /// Each bool event switches the visibility of one of the two labels; the event label is
        /// shown only while an alliance event is counting down.
        /// </summary>
        [SerializeField] private UnityEventBool _defaultLabel;
        [SerializeField] private UnityEventBool _allianceEventLabel;
        [SerializeField] private UnityEventString _timer;
        [SerializeField] private UnityEventString _labelString;
        [SerializeField] private MessageBoxHelper _messageBoxHelper;
        
        private LiveOpsEventFacade _liveOpsFacade;
        private LocalizationService _localizationService;

        private PlayerItemAllianceEvent _currentAllianceEvent;
        /// <summary>
        /// Cached unlock result. Only true is kept, so while the feature is locked every IsUnlocked
        /// call queries the inventory again.
        /// </summary>
        private bool _isUnlocked;
        private bool _hasEvent;
        
        
        public override bool IsUnlocked()
        {
            if (_isUnlocked)
            {
                return true;
            }
            
            _isUnlocked = ServiceFactory.Instance.Resolve<InventoryFacade>().IsPlayerFeatureAvailable(PlayerFeatureType.Alliance);
            return _isUnlocked;
        }

        private void Awake()
        {
            _liveOpsFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            _hasEvent = false;
            
            // The default label starts hidden when the slot is force locked, and the event label
            // stays hidden until an event is found.
            _defaultLabel.Invoke(!_isForceLocked);
            _allianceEventLabel.Invoke(false);
        }

        protected override void Start()
        {
            base.Start();

            string label = _unlockedLabel;
            if (!IsUnlocked())
            {
                label = _lockedLabel;
                // The unlock listener is added only while locked; OnDestroy removes it in any
                // case.
                MessageRouter.AddListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
            }
            _labelString.Invoke(_localizationService.Localize(label).ToUpperInvariant());          
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            MessageRouter.AddListener<AllianceUpdatedMessage>(OnAllianceUpdated);
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);

            // UpdateAllianceEventInfo reads the cached field, not IsUnlocked(), so it shows
            // nothing until IsUnlocked has returned true at least once.
            UpdateAllianceEventInfo();
        }

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();

            int badgeValue = 0;
            AllianceFacade allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            // Non-members always get a badge value of 0.
            if (allianceFacade.IsPlayerInAlliance())
            {
                badgeValue = NotificationBadgeManager.Instance.GetNotificationValue<AllianceNotificationBadgeNode>(null, false);
            }

            SetSingleNotificationBadgeValue(badgeValue);
        }

        private void OnDisable()
        {
            MessageRouter.RemoveListener<AllianceUpdatedMessage>(OnAllianceUpdated);
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
        }
        
        private void OnLiveOpsEventsUpdated(LiveOpsEventsUpdatedMessage msg)
        {
            UpdateAllianceEventInfo();
        }

        private void OnAllianceUpdated(AllianceUpdatedMessage message)
        {
            UpdateAllianceEventInfo();
        }

        private void UpdateAllianceEventInfo()
        {
            if (!_isUnlocked)
            {
                return;
            }

            var allianceEvents = AllianceFacade.GetPlayerAllianceEvents();
            // Only the first event returned is considered, and it is shown only while it is
            // Started and counting down to its next state.
            var currentEvent = allianceEvents.FirstOrDefault();
            if (currentEvent != null)
            {
                if (currentEvent.IsCountingDownToChangeState() &&
                    currentEvent.GetCurrentState() == ELiveOpsEventState.Started)
                {
                    UpdateAllianceEvent(currentEvent);
                }
                else
                {
                    UpdateAllianceEvent(null);
                }
            }
            else
            {
                UpdateAllianceEvent(null); // no event
            }
        }

        protected override void DoClick()
        {
            base.DoClick();

            if (IsUnlocked())
            {
                UIManager.Instance.ChangeState(ServiceFactory.Instance.Resolve<AllianceFacade>().GetAllianceUIState());
            }
            else
            {
                // A locked slot shows the message box instead of changing UI state.
                _messageBoxHelper.ShowMessageBox(null, null);
            }
        }

        private void UpdateAllianceEvent(PlayerItemAllianceEvent allianceEvent)
        {
            _hasEvent = allianceEvent != null;
            
            _defaultLabel.Invoke(!_hasEvent);
            _allianceEventLabel.Invoke(_hasEvent);

            _currentAllianceEvent = allianceEvent;
        }
           
        private void LateUpdate()
        {
            // Without a current event, the default label is re-applied every frame.
            if (_currentAllianceEvent != null && isActiveAndEnabled && _hasEvent)
            {
                var seconds = _liveOpsFacade.GetTimeRemainingToChangeState(_currentAllianceEvent);
                _timer.Invoke(TimeFormat.FormatTime(seconds, _localizationService));

                // At zero the event is dropped and the default label returns, after the timer has
                // already received the formatted zero time. A new event appears only after the
                // next alliance or live-ops update message.
                if (seconds == 0)
                {
                    _currentAllianceEvent = null;
                    
                    _defaultLabel.Invoke(true);
                    _allianceEventLabel.Invoke(false);
                    _hasEvent = false;
                }
            }
            else
            {
                _defaultLabel.Invoke(true);
                _allianceEventLabel.Invoke(false);
            }
        }
        
        private void OnFeatureUnlocked(FeatureUnlockedMessage message)
        {
            // Messages for other features leave the listener in place. _isUnlocked is not set
            // here, so the next IsUnlocked call queries the inventory again.
            if (message.Feature == EPlayerItemType.AllianceUnlocker)
            {
                MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
                _labelString.Invoke(_localizationService.Localize(_unlockedLabel).ToUpperInvariant());
            }
        }
    }
}
