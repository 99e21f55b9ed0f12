/*
 * Keeps one child node per owned title: the constructor adds one for each title already in the
 * inventory, and UpdateNode adds one for each new title item. _titleIds records every id that
 * already has a child, so no title gets two.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.PlayerProfile
{
    /// <summary>
    /// One badge per title the player owns and has not looked at yet; shows as a single badge.
    /// </summary>
    public class PlayerProfileTitleNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly HashSet<string> _seenTitleIds;
        private readonly HashSet<string> _titleIds = new HashSet<string>();

        public PlayerProfileTitleNotificationBadgeNode(HashSet<string> seenTitleIds, InventoryFacade inventoryFacade)
        {
            _isFilterNode = true;
            // The set is stored by reference, not copied, so ids marked as seen elsewhere count as
            // seen here too.
            _seenTitleIds = seenTitleIds;
            AddTitles(inventoryFacade.GetItemsByType(EPlayerItemType.PlayerTitle));
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            AddTitles(newItems);
        }

        private void AddTitles(List<PlayerItem> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // Non-title items are skipped, and HashSet.Add returns false for an id already
                // present. Example: new items [title a, a non-title item, title a], where a is
                // new, give one child.
                if (item.Type == EPlayerItemType.PlayerTitle && _titleIds.Add(item.ItemId))
                {
                    AddChild(new PlayerTitleItemNotificationBadgeNode(_seenTitleIds, item.ItemId));
                }
            }
        }
    }
}
