/*
 * Groups the profile badges; its only child is the title node, which receives the shared set of
 * seen ids and the inventory to read titles from.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.PlayerProfile
{
    /// <summary>
    /// The badges of the player's profile screen.
    /// </summary>
    public class PlayerProfileNotificationBadgeNode : NotificationBadgeNode
    {
        public PlayerProfileNotificationBadgeNode(HashSet<string> seenTitleIds, InventoryFacade inventoryFacade)
        {
            AddChild(new PlayerProfileTitleNotificationBadgeNode(seenTitleIds, inventoryFacade));
        }

        /// <summary>
        /// No update of its own; this node only groups its child.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
