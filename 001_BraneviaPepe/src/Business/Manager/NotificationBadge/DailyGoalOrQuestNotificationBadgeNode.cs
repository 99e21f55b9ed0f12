/*
 * Badges one daily goal or quest. The value is 1 when the entry is Claimable and is not the entry
 * the main HUD currently shows, as reported by the provider delegate. The node's id is the entry's
 * UniqueId. Besides UpdateNode, it recomputes whenever daily goals, quests or event quests are
 * updated: it listens on MessageRouter from construction and removes those listeners only in the
 * finalizer.
 */
using System.Collections.Generic;

using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

using UnityEngine;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class DailyGoalOrQuestNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly DailyGoalOrQuestInfo _dailyGoalOrQuest;
        private readonly MainHudQuestOrGoalProviderDelegate _mainHudQuestProviderDelegate;

        public DailyGoalOrQuestNotificationBadgeNode(DailyGoalOrQuestInfo dailyGoalOrQuest, MainHudQuestOrGoalProviderDelegate mainHudQuestProviderDelegate) : base(GetId(dailyGoalOrQuest), false)
        {
            // A null delegate is only logged. Construction carries on and stores it as given.
            if (mainHudQuestProviderDelegate == null )
            {
                Debug.LogError("[DailyGoalsOrQuestNotificationBadgeNode] - mainHudQuestProviderDelegate can not be null.");
            }

            _mainHudQuestProviderDelegate = mainHudQuestProviderDelegate;
            _dailyGoalOrQuest = dailyGoalOrQuest;
            // The value is computed before the listeners are added, so the node has one as soon as
            // it exists.
            UpdateNotificationValue();
            MessageRouter.AddListener<DailyGoalsUpdatedMessage>(OnDailyGoalsListUpdated);
            MessageRouter.AddListener<QuestsUpdatedMessage>(OnDailyGoalsListUpdated);
            MessageRouter.AddListener<EventQuestsUpdatedMessage>(OnDailyGoalsListUpdated);
        }

        /// <summary>
        /// Static because it is called in the base constructor argument, before any instance field
        /// is set.
        /// </summary>
        private static string GetId(DailyGoalOrQuestInfo dailyGoalOrQuest)
        {
            return dailyGoalOrQuest.UniqueId;
        }

        /// <summary>
        /// The listeners are removed only when the garbage collector finalizes this node, not at
        /// any point the code chooses.
        /// </summary>
        ~DailyGoalOrQuestNotificationBadgeNode()
        {
            MessageRouter.RemoveListener<DailyGoalsUpdatedMessage>(OnDailyGoalsListUpdated);
            MessageRouter.RemoveListener<QuestsUpdatedMessage>(OnDailyGoalsListUpdated);
            MessageRouter.RemoveListener<EventQuestsUpdatedMessage>(OnDailyGoalsListUpdated);
        }

        /// <summary>
        /// One handler serves all three message types, and the message object itself is ignored.
        /// </summary>
        private void OnDailyGoalsListUpdated(object obj)
        {
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            DailyGoalOrQuestInfo currentDailyGoalOrQuest = _mainHudQuestProviderDelegate();

            // Both hashId and UniqueId must match. An entry with the same hashId but a different
            // UniqueId counts as a different entry, so it is not treated as displayed.
            bool isDisplayed = currentDailyGoalOrQuest != null &&
                               currentDailyGoalOrQuest.hashId == _dailyGoalOrQuest.hashId &&
                               currentDailyGoalOrQuest.UniqueId == _dailyGoalOrQuest.UniqueId;

            // A Claimable entry shown on the HUD gets 0, the same entry when not shown gets 1, and
            // any other state gets 0.
            _notificationValue = (_dailyGoalOrQuest.State == EGoalQuestState.Claimable && !isDisplayed) ? 1 : 0;
        }
    }
}
