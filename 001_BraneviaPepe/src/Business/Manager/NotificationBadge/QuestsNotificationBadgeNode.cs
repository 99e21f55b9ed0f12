/*
 * Keeps quest badges in step with the facade's cached quest list, recomputing them on each
 * base-driven update and whenever a QuestsUpdatedMessage is routed.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class QuestsNotificationBadgeNode : BaseDailyGoalsAndQuestsNotificationBadgeNode
    {
        public QuestsNotificationBadgeNode(List<DailyGoalOrQuestInfo> listOfGoalsOrQuests)
            : base(listOfGoalsOrQuests)
        {
            MessageRouter.AddListener<QuestsUpdatedMessage>(OnQuestsUpdated);
        }

        ~QuestsNotificationBadgeNode()
        {
            // The listener is removed only when this object is finalized.
            MessageRouter.RemoveListener<QuestsUpdatedMessage>(OnQuestsUpdated);
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            // The item lists are ignored; the badges always come from the cached quests.
            UpdateQuestsBadges();
        }

        private void OnQuestsUpdated(QuestsUpdatedMessage obj)
        {
            UpdateQuestsBadges();
        }

        private void UpdateQuestsBadges()
        {
            // The facade is resolved on every call rather than stored.
            UpdateDailyGoalsOrQuestsBadges(ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>().QuestsCached);
        }
    }
}
