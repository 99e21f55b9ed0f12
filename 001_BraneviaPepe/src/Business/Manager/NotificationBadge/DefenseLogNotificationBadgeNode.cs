/*
 * Groups the competitive and quick-play defense log badges under one parent node. The children
 * take no arguments, and this node's own UpdateNode does nothing.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class DefenseLogNotificationBadgeNode : NotificationBadgeNode
    {
        public DefenseLogNotificationBadgeNode()
        {
            AddChild(new CompetitiveDefenseLogNotificationBadgeNode());
            AddChild(new QuickPlayDefenseLogNotificationBadgeNode());
        }

        protected override void UpdateNode(List<PlayerItem> newItems,
            List<string> removedItemIds)
        {
        }
    }
}
