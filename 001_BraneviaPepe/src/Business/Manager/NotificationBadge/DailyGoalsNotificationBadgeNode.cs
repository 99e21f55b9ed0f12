/*
 * Keeps the daily-goals badge in step with the facade's cached daily goals. An inventory update
 * through UpdateNode and a DailyGoalsUpdatedMessage both lead to the same refresh. That refresh
 * resolves the facade again each time and does not use the list given to the constructor.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class DailyGoalsNotificationBadgeNode : BaseDailyGoalsAndQuestsNotificationBadgeNode
    {
        public DailyGoalsNotificationBadgeNode(List<DailyGoalOrQuestInfo> listOfGoalsOrQuests) : base(listOfGoalsOrQuests)
        {
            MessageRouter.AddListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
        }

        /// <summary>
        /// The listener is removed only when the finalizer runs.
        /// </summary>
        ~DailyGoalsNotificationBadgeNode()
        {
            MessageRouter.RemoveListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
        }

        protected override void UpdateNode(List<PlayerItem> newItems,
            List<string> removedItemIds)
        {
            UpdateDailyGoalsBadges();
        }

        private void OnDailyGoalsUpdated(DailyGoalsUpdatedMessage obj)
        {
            UpdateDailyGoalsBadges();
        }

        private void UpdateDailyGoalsBadges()
        {
            // Resolved on every call, so the facade must be registered with ServiceFactory before
            // any update or message arrives.
            UpdateDailyGoalsOrQuestsBadges(ServiceFactory.Instance
                .Resolve<DailyGoalsAndQuestsFacade>().AllDailyGoalsCached);
        }
    }
}
