/*
 * Top node for battle-mode badges; its only child is the all-campaigns subtree, which receives the
 * saved badge state set unchanged, so this node reports that child's value.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class BattleModesNotificationBadgeNode : NotificationBadgeNode
    {
        public BattleModesNotificationBadgeNode(HashSet<string> savedBadgeState)
            : base(null)
        {
            AddChild(new AllCampaignsNotificationBadgeNode(savedBadgeState));
        }

        /// <summary>
        /// No value of its own; UpdateStructure still refreshes the campaign subtree below.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
