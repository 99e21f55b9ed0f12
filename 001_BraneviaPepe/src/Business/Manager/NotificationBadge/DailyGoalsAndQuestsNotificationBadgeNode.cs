/*
 * Groups the badges for daily goals, quests and event quests under one node, handing each child
 * the matching cached list from the facade at construction. The node's own UpdateNode is empty, so
 * it computes no value of its own.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class DailyGoalsAndQuestsNotificationBadgeNode : NotificationBadgeNode
    {
        public DailyGoalsAndQuestsNotificationBadgeNode(DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade) 
        {
            // Each child gets the facade's list as it stands now; later refreshes are left to the
            // children themselves.
            AddChild(new DailyGoalsNotificationBadgeNode(dailyGoalsAndQuestsFacade.AllDailyGoalsCached));
            AddChild(new QuestsNotificationBadgeNode(dailyGoalsAndQuestsFacade.QuestsCached));
            AddChild(new EventQuestsNotificationBadgeNode(dailyGoalsAndQuestsFacade.EventQuestItemsCached));
        }

        protected override void UpdateNode(List<PlayerItem> newItems,
            List<string> removedItemIds)
        {
            
        }
    }
}
