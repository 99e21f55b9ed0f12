/*
 * Drives one row of the inbox list: its title, arrival age, expiry countdown, reward badge, and
 * selected and read flags. SetData binds the row to an InboxItem and forces a full refresh. Update
 * then recomputes both timers from server time each time it runs, and rewrites the arrival label
 * only when its bucket changes. OnEnable and OnDisable subscribe and unsubscribe the row from the
 * facade's selection, expiry and claim events, and OnDisable also blanks the labels. Services and
 * localized format strings are resolved once, by whichever of OnEnable or SetData runs first.
 */
using System;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Inbox
{
    public class InboxMessageHeaderViewModel : ViewModel
    {
        /// <summary>
        /// Unit sizes that GetArrivalTimeInfo uses to bucket an age given in seconds.
        /// </summary>
        private const int _secondsInMinute = 60;
        private const int _secondsInHour = 3600;
        private const int _secondsInDay = 86400;

        public PropertyBinding<bool> Selected;

        public PropertyBinding<bool> Read;
        public PropertyBinding<bool> ShowRewardBadge;
        public PropertyBinding<string> InboxTitle;
        public PropertyBinding<string> InboxExpirationTime;
        public PropertyBinding<string> InboxArrivalTime;

        private InboxItem _inboxItem;

        private GlobalTimeFacade _globalTimeFacade;
        private LocalizationService _localizationService;
        private InboxFacade _inboxFacade;

        /// <summary>
        /// Localized format strings cached by Initialize. The "ago" strings take the count as their
        /// single argument, and the expires-in string takes the formatted remaining time.
        /// </summary>
        private string _expiredString;
        private string _expiresInString;
        private string _minutesAgoString;
        private string _hoursAgoString;
        private string _daysAgoString;
        private bool _initialized;

        /// <summary>
        /// Equality compares both fields by value, so Update can tell when the displayed bucket
        /// changes. The default value is a count of zero with Days, the first enum member.
        /// </summary>
        private struct ArrivalTimeInfo
        {
            public int Count;
            public ETimeScope TimeScope;

            public bool Equals(ArrivalTimeInfo other)
            {
                return Count == other.Count && TimeScope == other.TimeScope;
            }
        }

        private enum ETimeScope
        {
            Days,
            Hours,
            Minutes
        }

        private const string _expiredLocKey = "inbox_message_expired";
        private const string _expiresInLocKey = "inbox_message_expires_in";

        private const string _minutesAgoLocKey = "minutes_ago";
        private const string _hoursAgoLocKey = "hours_ago";
        private const string _daysAgoLocKey = "days_ago";

        /// <summary>
        /// Bucket last written to InboxArrivalTime, compared on each Update to skip rewriting an
        /// unchanged label.
        /// </summary>
        private ArrivalTimeInfo _lastArrivalTime;

        [UsedImplicitly]
        private void OnEnable()
        {
            // Initialize runs here or in SetData, whichever comes first, because the facade is
            // needed for subscribing.
            if (!_initialized)
            {
                Initialize();
            }

            _inboxFacade.OnSelectedMessage += SelectedMessage;
            _inboxFacade.OnMessageExpired += MessageExpired;
            _inboxFacade.OnClaimedMessage += MessageClaimed;

            // An item kept from before a disable is redrawn, because OnDisable blanked the labels.
            if (_inboxItem != null)
            {
                SetData(_inboxItem);
            }
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            _inboxFacade.OnSelectedMessage -= SelectedMessage;
            _inboxFacade.OnMessageExpired -= MessageExpired;
            _inboxFacade.OnClaimedMessage -= MessageClaimed;

            InboxTitle.Value = string.Empty;
            InboxArrivalTime.Value = string.Empty;
            InboxExpirationTime.Value = string.Empty;
            Read.Value = true;
        }

        private void Initialize()
        {
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            _inboxFacade = ServiceFactory.Instance.Resolve<InboxFacade>();
            _expiredString = _localizationService.Localize(_expiredLocKey);
            _expiresInString = _localizationService.Localize(_expiresInLocKey);
            _minutesAgoString = _localizationService.Localize(_minutesAgoLocKey);
            _hoursAgoString = _localizationService.Localize(_hoursAgoLocKey);
            _daysAgoString = _localizationService.Localize(_daysAgoLocKey);
            _initialized = true;
        }

        /// <summary>
        /// Any object that is not an InboxItem leaves _inboxItem null and the row unchanged.
        /// Otherwise the title is set, selection and the badge are evaluated, and the timers
        /// refresh.
        /// </summary>
        public override void SetData(object data)
        {
            base.SetData(data);
            _inboxItem = data as InboxItem;

            if (_inboxItem == null)
            {
                return;
            }

            if (!_initialized)
            {
                Initialize();
            }

            InboxTitle.Value = _inboxItem.FormattedTitleText;
            SelectedMessage(_inboxFacade.GetSelectedMessage());
            UpdateRewardBadge();
            // The refresh is forced because OnDisable blanks InboxArrivalTime but keeps
            // _lastArrivalTime. Re-enabling the same item in the same bucket would otherwise leave
            // the label empty.
            UpdateTimers(true);
        }

        [UsedImplicitly]
        private void Update()
        {
            UpdateTimers();
        }

        /// <summary>
        /// Arrival age is now minus arrival, and expiry distance is expiration minus now, both in
        /// whole seconds rounded up. Example: an expiration 90,500 ms after server time gives 91
        /// seconds, which is formatted into the expires-in string. Any distance of zero or less
        /// shows the expired string.
        /// </summary>
        private void UpdateTimers(bool forceUpdateArrival = false)
        {
            long currentServerTime = _globalTimeFacade.ServerTime();

            float arrivalTimeSecsDist = GetTimeDistInSecs(currentServerTime, _inboxItem.ArrivalTime);
            ArrivalTimeInfo newArrivalTimeInfo = GetArrivalTimeInfo(arrivalTimeSecsDist);

            if (forceUpdateArrival || !newArrivalTimeInfo.Equals(_lastArrivalTime))
            {
                _lastArrivalTime = newArrivalTimeInfo;
                InboxArrivalTime.Value = GetArrivalTimeString(newArrivalTimeInfo);
            }

            // Once the item is Expired and the label already says so, the countdown is skipped. An
            // ExpirationTime of 0 leaves the label empty.
            if (_inboxItem.MessageStatus != EInboxMessageStatus.Expired || InboxExpirationTime.Value != _expiredString)
            {
                if (_inboxItem.ExpirationTime == 0)
                {
                    InboxExpirationTime.Value = string.Empty;
                    return;
                }

                float expirationTimeSecsDist = GetTimeDistInSecs(_inboxItem.ExpirationTime, currentServerTime);
                InboxExpirationTime.Value = expirationTimeSecsDist <= 0
                    ? _expiredString
                    : string.Format(_expiresInString, TimeFormat.FormatTime((int)expirationTimeSecsDist, _localizationService));
            }
        }

        /// <summary>
        /// Buckets the arrival age. Counts round down, so 59 s gives 0
        /// minutes and 7199 s gives 1 hour. Clock skew can give a negative age and a negative
        /// count.
        /// </summary>
        private ArrivalTimeInfo GetArrivalTimeInfo(float secs)
        {
            int count;
            ETimeScope scope;

            if (secs < _secondsInHour)
            {
                // The float is cast to int before dividing, so the division truncates. 5400 s
                // becomes 1 in the hour branch, and 90000 s becomes 1 in the day branch.
                count = (int)secs / _secondsInMinute;
                scope = ETimeScope.Minutes;
            }
            else if (secs < _secondsInDay)
            {
                count = (int)secs / _secondsInHour;
                scope = ETimeScope.Hours;
            }
            else
            {
                count = (int)secs / _secondsInDay;
                scope = ETimeScope.Days;
            }

            return new ArrivalTimeInfo
            {
                Count = count,
                TimeScope = scope
            };
        }

        /// <summary>
        /// Matched by Id. The row is marked read and shows the expired string at once, without
        /// waiting for UpdateTimers, and the badge is re-evaluated against the new item's status.
        /// </summary>
        private void MessageExpired(InboxItem obj)
        {
            if (obj.Id != _inboxItem.Id)
            {
                return;
            }

            _inboxItem = obj;
            Read.Value = true;
            InboxExpirationTime.Value = _expiredString;
            UpdateRewardBadge();
        }

        /// <summary>
        /// Selection matches by Id, so a new InboxItem instance for the same message still matches.
        /// A selected row is reported to the facade as read every time this runs, including from
        /// SetData, and sets Read false. An unselected row has Read false only while its message is
        /// Unread.
        /// </summary>
        private void SelectedMessage(InboxItem selectedItem)
        {
            Selected.Value = selectedItem != null && _inboxItem != null && _inboxItem.Id == selectedItem.Id;

            if (Selected.Value)
            {
                _inboxFacade.ReadMessage(_inboxItem);
                Read.Value = false;
            }
            else
            {
                Read.Value = _inboxItem != null && !(_inboxItem.MessageStatus == EInboxMessageStatus.Unread);
            }
        }

        /// <summary>
        /// Replaces the item with the claimed copy so the badge uses its new status.
        /// </summary>
        private void MessageClaimed(InboxItem claimedItem)
        {
            if (claimedItem == null || claimedItem.Id != _inboxItem.Id)
            {
                return;
            }

            _inboxItem = claimedItem;
            UpdateRewardBadge();
        }

        /// <summary>
        /// Example: two claimable items with status Claimed hide the badge, and the same items with
        /// status Read show it.
        /// </summary>
        private void UpdateRewardBadge()
        {
            ShowRewardBadge.Value = _inboxItem.ClaimableItems.Count > 0
                && (_inboxItem.MessageStatus == EInboxMessageStatus.Unread || _inboxItem.MessageStatus == EInboxMessageStatus.Read);
        }

        private string GetArrivalTimeString(ArrivalTimeInfo info)
        {
            switch (info.TimeScope)
            {
                case ETimeScope.Minutes:
                    return string.Format(_minutesAgoString, info.Count);
                case ETimeScope.Hours:
                    return string.Format(_hoursAgoString, info.Count);
                default:
                    return string.Format(_daysAgoString, info.Count);
            }
        }

        /// <summary>
        /// Arguments are millisecond times. Example: a difference of 1,500 ms gives 2 seconds, and
        /// -500 ms gives 0.
        /// </summary>
        private float GetTimeDistInSecs(long time1, long time2)
        {
            return Mathf.Ceil((time1 - time2) / 1000f);
        }

        /// <summary>
        /// The selection comes back through the facade's OnSelectedMessage event to the subscribed
        /// rows and the content view.
        /// </summary>
        public void OnClick()
        {
            _inboxFacade.SelectMessage(_inboxItem);
        }
    }
}
