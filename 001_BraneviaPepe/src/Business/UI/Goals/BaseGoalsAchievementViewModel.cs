/*
 * Drives the header state shared by the goals, achievements and event quest screens: two countdown
 * strings and three claimable-count badge bindings. OnShow fills all of them once and subscribes
 * to four messages. Each of those messages runs the same refresh through OnClaimFinish, which sets
 * both timers at once and reads the badges one frame later. When the daily reset countdown ends,
 * or is already non-positive, the facade is asked for fresh daily quests, and its callback
 * restarts the countdown. OnHide disposes both clock helpers and removes every listener, so each
 * OnShow must be matched by an OnHide.
 */
namespace Branevia.Pepe.Business.UI.Goals
{
    using System.Collections.Generic;
    using Branevia.Messaging;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
    using Branevia.Pepe.Business.Manager.NotificationBadge;
    using Branevia.Pepe.Common.MVVM;
    using Branevia.Pepe.Common.Util;
    using Branevia.Pepe.Common.Util.UI;
    using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
    using Branevia.Util;
    using UnityEngine;

    public class BaseGoalsAchievementViewModel : ViewModel
    {
        public PropertyBinding<string> DailyGoalsResetTime = new PropertyBinding<string>();
        public PropertyBinding<string> EventQuestExpirationTime = new PropertyBinding<string>();

        /// Daily goals (quests) notification badge and type of notification.
        public PropertyBinding<IEnumerable<string>> GoalsNotificationBinding = new PropertyBinding<IEnumerable<string>>();

        /// Quests (achievements) notification badge and type of notification.
        public PropertyBinding<IEnumerable<string>> AchievementsNotificationBinding = new PropertyBinding<IEnumerable<string>>();

        /// Event quest notification badge and type of notification.
        public PropertyBinding<IEnumerable<string>> EventQuestsNotificationBinding = new PropertyBinding<IEnumerable<string>>();

        /// <summary>
        /// Created lazily by the Set methods and bound to DailyGoalsResetTime. OnHide disposes it
        /// and sets it to null, so the next OnShow builds a fresh helper instead of reusing a
        /// disposed one.
        /// </summary>
        private AutomaticClockHelper _resetTimeClockHelper;
        /// <summary>
        /// Null after OnHide. ResetExpirationTimer relies on this to ignore a delayed restart that
        /// arrives after the view was hidden.
        /// </summary>
        private AutomaticClockHelper _expirationTimeClockHelper;

        /// <summary>
        /// These state checks query UIManagerUtils on every read and are never cached, so they
        /// reflect the UI state at the moment of the call.
        /// </summary>
        protected bool _isAtAchievementsUIState => UIManagerUtils.IsAtUIState("ACHIEVEMENTS");

        protected bool _isAtDailyGoalsUIState => UIManagerUtils.IsAtUIState("DAILY_GOALS");

        protected bool _isAtEventQuestsUIState => UIManagerUtils.IsAtUIState("EVENT_QUESTS");

        public override void OnShow()
        {
            SetEventQuestExpirationTime();
            SetResetTimeAndStart();

            UpdateNotificationBindings();

            // The three update messages reuse OnDailyGoalsUpdated, which ignores its argument. All
            // four messages therefore end in the same refresh.
            MessageRouter.AddListener<GoalOrQuestClaimCompletedMessage>(OnClaimFinish);
            MessageRouter.AddListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
            MessageRouter.AddListener<QuestsUpdatedMessage>(OnDailyGoalsUpdated);
            MessageRouter.AddListener<EventQuestsUpdatedMessage>(OnDailyGoalsUpdated);

            base.OnShow();
        }

        private void OnTimerEnded()
        {
            LoadDailyQuestsOrQuests(true);
        }

        public override void OnHide()
        {
            if (_resetTimeClockHelper != null)
            {
                _resetTimeClockHelper.Dispose();
                _resetTimeClockHelper = null;
            }

            if (_expirationTimeClockHelper != null)
            {
                _expirationTimeClockHelper.Dispose();
                _expirationTimeClockHelper = null;
            }

            // These must mirror the AddListener calls in OnShow exactly, or a hidden view model
            // keeps reacting to messages.
            MessageRouter.RemoveListener<GoalOrQuestClaimCompletedMessage>(OnClaimFinish);
            MessageRouter.RemoveListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
            MessageRouter.RemoveListener<QuestsUpdatedMessage>(OnDailyGoalsUpdated);
            MessageRouter.RemoveListener<EventQuestsUpdatedMessage>(OnDailyGoalsUpdated);

            base.OnHide();
        }

        /// <summary>
        /// Reads the count of each badge node from NotificationBadgeManager and turns it into
        /// display strings with FormatClaimable.
        /// </summary>
        private void UpdateNotificationBindings()
        {
            var notifications = NotificationBadgeManager.Instance;

            var goalsCount = notifications.GetNotificationValue<DailyGoalsNotificationBadgeNode>();
            GoalsNotificationBinding.Value = InGameNotificationUtils.FormatClaimable(goalsCount);

            var achievementsCount = notifications.GetNotificationValue<QuestsNotificationBadgeNode>();
            AchievementsNotificationBinding.Value = InGameNotificationUtils.FormatClaimable(achievementsCount);

            var eventQuestsCount = notifications.GetNotificationValue<EventQuestsNotificationBadgeNode>();
            EventQuestsNotificationBinding.Value = InGameNotificationUtils.FormatClaimable(eventQuestsCount);
        }

        private void OnClaimFinish(GoalOrQuestClaimCompletedMessage obj)
        {
            SetEventQuestExpirationTime();
            SetResetTimeAndStart();
            // Timers restart immediately, but badge counts are read through EventProxy on the next
            // frame rather than in this message handler.
            EventProxy.InvokeNextFrame(UpdateNotificationBindings);
        }

        /// <summary>
        /// The base version sends no request while DAILY_GOALS is the current UI state. In that
        /// case the reset clock is left as it was. Otherwise it asks the facade with argument 0,
        /// and GetDailyGoalsCallback restarts the clock.
        /// </summary>
        protected virtual void LoadDailyQuestsOrQuests(bool forceRequest = false)
        {
            if (!_isAtDailyGoalsUIState)
            {
                var integrationFacade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
                integrationFacade.GetDailyQuestsRequest(0, GetDailyGoalsCallback);
            }
        }

        /// <summary>
        /// The result itself is not read. The countdown is rebuilt from the facade's
        /// TimeToResetDailyQuestsInSeconds.
        /// </summary>
        private void GetDailyGoalsCallback(GetDailyGoalsResult getDailyGoalsResult)
        {
            SetResetTimeAndStart();
        }

        private void OnDailyGoalsUpdated(object obj)
        {
            // Passing null is harmless because OnClaimFinish never reads its parameter.
            OnClaimFinish(null);
        }

        private void SetEventQuestExpirationTime()
        {
            var integrationFacade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            var eventQuestTime = integrationFacade.GetEventQuestNextExpirationTime();
            // The value is truncated to int, so any fractional remaining time below 1 counts as no
            // event: the text is cleared and no helper is created.
            if ((int)eventQuestTime <= 0)
            {
                EventQuestExpirationTime.Value = string.Empty;
                return;
            }

            if (_expirationTimeClockHelper == null)
            {
                // Built once and bound to EventQuestExpirationTime. Later calls only load the new
                // remaining time and restart it.
                _expirationTimeClockHelper = new AutomaticClockHelper(EventQuestExpirationTime, OnEventTimeExpired);
            }

            _expirationTimeClockHelper.SetRemainingTime(eventQuestTime);
            _expirationTimeClockHelper.Start();
        }

        private void OnEventTimeExpired()
        {
            EventQuestExpirationTime.Value = string.Empty;
            // Clears the text, then after a delay of 1 re-reads the next expiration, which may
            // belong to another event quest.
            EventProxy.InvokeLater(1, ResetExpirationTimer);
        }

        private void ResetExpirationTimer()
        {
            // If OnHide ran during the delay, the helper is null and no new countdown starts.
            if (_expirationTimeClockHelper != null)
            {
                SetEventQuestExpirationTime();
            }
        }

        private void SetResetTimeAndStart()
        {
            var integrationFacade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            // Without a valid header daily goal there is no countdown: the text is cleared and no
            // helper is created.
            if (!DailyGoalOrQuestInfo.IsValidDailyGoalOrQuest(integrationFacade.HeaderDailyGoal))
            {
                DailyGoalsResetTime.Value = string.Empty;
                return;
            }

            var timeToResetDailyGoals = integrationFacade.TimeToResetDailyQuestsInSeconds;
            if (_resetTimeClockHelper == null)
            {
                _resetTimeClockHelper = new AutomaticClockHelper(DailyGoalsResetTime, OnTimerEnded);
            }

            // If the reset time has already passed, the code reloads instead of counting down. The
            // reload callback calls this method again with the facade's updated time.
            if (timeToResetDailyGoals <= 0)
            {
                LoadDailyQuestsOrQuests(true);
            }
            else
            {
                _resetTimeClockHelper.SetRemainingTime(timeToResetDailyGoals);
                _resetTimeClockHelper.Start();
            }
        }
    }
}
