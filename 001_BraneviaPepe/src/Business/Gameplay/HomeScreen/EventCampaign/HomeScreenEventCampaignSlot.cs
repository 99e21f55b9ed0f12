/*
 * Drives the home-screen button for event campaigns: title, star progress, countdown timer,
 * notification badge and click navigation. Everything is refreshed from EventCampaignController
 * when enabled and on each OnEventCampaignsChanged call. With a single main campaign the title is
 * that campaign's own localized name, and a click opens it directly. With several campaigns a
 * generic localized title is shown and a click opens the game-modes screen filtered to event
 * campaigns. The countdown counts down to the live-ops event's next state change; Update refreshes
 * its text and hides it once it reaches zero.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.source.Business.Gameplay.GameModes;
using Branevia.Pepe.source.Business.UI;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.EventCampaign
{
    public class HomeScreenEventCampaignSlot : BaseHomeScreenSlot
    {
        /// <summary>
        /// Localization key for the generic title shown when there is no main campaign or more than
        /// one event campaign.
        /// </summary>
        [SerializeField] private string _eventCampaignLocKey;
        [SerializeField] private UnityEventBool _progressionObject;
        [SerializeField] private UnityEventBool _timerObjectEnable;
        [SerializeField] private UnityEventString _progressionText;
        [SerializeField] private UnityEventString _timerText;
        [SerializeField] private UnityEventString _titleText;

        private RemainingServerTime _timer;
        private EventCampaignController _controller;
        private LocalizationService _localizationService;
        private AssetFacade _assetFacade;

        /// <summary>
        /// Local copy of the last value sent to _timerObjectEnable, so Update can skip ticking
        /// while the timer is hidden.
        /// </summary>
        private bool _timerObjectEnableValue;

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();

            if (IsUnlocked())
            {
                UpdateNotification();
            }
        }

        private void UpdateCampaign(CampaignInfo mainCampaign)
        {
            // The campaign's own title is used only when it is the single event campaign; a null
            // campaign or several campaigns fall back to _eventCampaignLocKey.
            if (!_controller.HasMultipleEventCampaigns() && mainCampaign != null)
            {

                if (_assetFacade == null)
                {
                    _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                }

                var titleLocKey = LocalizationFacade.GetLocalizationKey<GICampaign>(mainCampaign.GameItem, "TITLE", _assetFacade, EAssetType.TitleKey);
                // When no title key is configured, the game item name is passed to Localize as a
                // key instead.
                if (string.IsNullOrEmpty(titleLocKey))
                {
                    titleLocKey = mainCampaign.GameItem.Name;
                }

                _titleText.Invoke(_localizationService.Localize(titleLocKey));
            }
            else
            {
                _titleText.Invoke(_localizationService.Localize(_eventCampaignLocKey));
            }

            UpdateStars(mainCampaign);

            SetTimer(mainCampaign);
        }

        private void SetTimerEnable(bool enable)
        {
            _timerObjectEnableValue = enable;
            _timerObjectEnable.Invoke(enable);
        }

        /// <summary>
        /// Services are resolved only on the first enable; the display is then refreshed at once
        /// because changes fired while disabled were not received.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (_controller == null)
            {
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                _controller = ServiceFactory.Instance.Resolve<EventCampaignController>();
            }

            UpdateCampaign(_controller.GetMainEventCampaign());

            _controller.OnEventCampaignsChanged += UpdateCampaign;
        }

        /// <summary>
        /// Unsubscribes and disposes the timer, so SetTimer creates a new RemainingServerTime on
        /// the next enable.
        /// </summary>
        private void OnDisable()
        {
            _controller.OnEventCampaignsChanged -= UpdateCampaign;
            DestroyTimer();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DestroyTimer();
        }

        private void DestroyTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Shows progress only when a main campaign exists and the slot is not force-locked; the
        /// numbers are totals across all event campaigns, such as "8/15".
        /// </summary>
        private void UpdateStars(CampaignInfo mainCampaign)
        {
            if (mainCampaign == null)
            {
                _progressionObject.Invoke(false);
                return;
            }

            _progressionObject.Invoke(!_isForceLocked);
            int currentStars, totalStars;
            _controller.GetProgresCampaigns(out currentStars, out totalStars);
            _progressionText.Invoke(string.Format("{0}/{1}", currentStars, totalStars));
        }

        /// <summary>
        /// Visibility is set first, so a null campaign or a force-locked slot hides the timer
        /// before any service lookup.
        /// </summary>
        private void SetTimer(CampaignInfo mainCampaign)
        {
            SetTimerEnable(mainCampaign != null && !_isForceLocked);

            if (mainCampaign == null ) return;

            var timeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            var liveOpsFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            var liveOpsEvent = liveOpsFacade.GetPlayerEventByCampaignId(mainCampaign.CampaignId);
            // A missing live-ops event gives 0, so the timer is hidden whenever server time is
            // already past 0.
            var timeToFinish = liveOpsEvent?.GetDateToChangeState() ?? 0;

            if (timeFacade.ServerTime() > timeToFinish)
            {
                SetTimerEnable(false);
                return;
            }

            // One RemainingServerTime is reused across campaign changes; only its reference date
            // is reset.
            if (_timer == null)
            {
                _timer = new RemainingServerTime(timeFacade);
            }

            _timer.SetDateTimeReference(timeToFinish);
            UpdateTimeText();
        }

        /// <summary>
        /// Clicks do nothing while there is no main campaign, even when the slot itself is
        /// unlocked.
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();
            var currentCampaign = _controller.GetMainEventCampaign();

            if (currentCampaign == null) return;

            if (_controller.HasMultipleEventCampaigns())
            {
                UIManager.Instance.ChangeState("GAME_MODES", CampaignsProvider.ECampaignGroupFlags.Event);
            }
            else
            {
                ServiceFactory.Instance.Resolve<BattleModeFacade>().SelectCampaign(currentCampaign);
            }
        }

        private void UpdateTimeText()
        {
            // RemainingSecs is cut to whole seconds before formatting.
            _timerText.Invoke(TimeFormat.FormatTime((int)_timer.RemainingSecs, _localizationService));
        }

        /// <summary>
        /// Per-frame countdown that only runs while a timer exists and is shown, and only redraws
        /// when Tick reports true.
        /// </summary>
        private void Update()
        {
            if (_timer == null || !_timerObjectEnableValue) return;

            if (!_timer.Tick(false)) return;

            // At zero the text is cleared and the timer hidden, which also stops further ticks
            // through _timerObjectEnableValue.
            if (_timer.RemainingSecs <= 0)
            {
                _timerText.Invoke(string.Empty);
                SetTimerEnable(false);
                return;
            }

            UpdateTimeText();
        }

        private void UpdateNotification()
        {
            var campaign = _controller.GetMainEventCampaign();

            if (campaign != null)
            {
                UpdateNotification(campaign);
            }
            else
            {
                UpdateNotification(0);
            }
        }

        /// <summary>
        /// Adds chapter badge values from enabled chapters only, and stops at the first positive
        /// total, since the slot shows a single badge value.
        /// </summary>
        private void UpdateNotification(CampaignInfo campaign)
        {
            int notificationValue = 0;
            foreach (var chapter in campaign.Chapters)
            {
                if (chapter.Status.Enabled)
                {
                    notificationValue += NotificationBadgeManager.Instance.GetNotificationValue<ChapterNotificationBadgeNode>(chapter.ChapterId, true);
                }

                if (notificationValue > 0)
                {
                    break;
                }
            }

            UpdateNotification(notificationValue);
        }

        private void UpdateNotification(int notificationValue)
        {
            SetSingleNotificationBadgeValue(notificationValue);
        }

        /// <summary>
        /// Always unlocked, so OnEnterHomeScreen always refreshes the notification badge.
        /// </summary>
        public override bool IsUnlocked()
        {
            return true;
        }
    }
}
