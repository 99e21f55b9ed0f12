/*
 * Keeps the event-quest badges in step with the facade's cached event quest list. An inventory
 * update and an EventQuestsUpdatedMessage trigger the same refresh. First, every child whose
 * NodeId matches no current quest UniqueId is dropped. Then the base helper updates the badges
 * from that same list, which is fetched again from ServiceFactory on each refresh.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class EventQuestsNotificationBadgeNode : BaseDailyGoalsAndQuestsNotificationBadgeNode
    {
        public EventQuestsNotificationBadgeNode(List<DailyGoalOrQuestInfo> listOfGoalsOrQuests) : base(listOfGoalsOrQuests)
        {
            MessageRouter.AddListener<EventQuestsUpdatedMessage>(OnQuestsUpdated);
        }

        ~EventQuestsNotificationBadgeNode()
        {
            MessageRouter.RemoveListener<EventQuestsUpdatedMessage>(OnQuestsUpdated);
        }

        protected override void UpdateNode(List<PlayerItem> newItems,
            List<string> removedItemIds)
        {
            UpdateQuestsBadges();
        }

        private void OnQuestsUpdated(EventQuestsUpdatedMessage obj)
        {
            UpdateQuestsBadges();
        }

        private void RemoveOldQuests(List<DailyGoalOrQuestInfo> listOfGoalsOrQuests)
        {
            // Loops over a copy because children are removed from _children inside the loop, and
            // changing a List while enumerating it throws.
            var oldBadges = new List<NotificationBadgeNode>(_children);
            foreach (var oldBadge in oldBadges)
            {
                var isBadgeInCurrentQuests = false;
                foreach (var questInfo in listOfGoalsOrQuests)
                {
                    // The comparison is ordinal: a child with NodeId "q1" survives only if some
                    // quest has UniqueId exactly "q1". An empty quest list removes every child.
                    if (string.Equals(oldBadge.NodeId, questInfo.UniqueId,
                        StringComparison.Ordinal))
                    {
                        isBadgeInCurrentQuests = true;
                        break;
                    }
                }

                if (!isBadgeInCurrentQuests)
                {
                    _children.Remove(oldBadge);
                }
            }
        }

        private void UpdateQuestsBadges()
        {
            var listOfGoalsOrQuests = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>().EventQuestItemsCached;
            RemoveOldQuests(listOfGoalsOrQuests);
            UpdateDailyGoalsOrQuestsBadges(listOfGoalsOrQuests);
        }
    }
}
