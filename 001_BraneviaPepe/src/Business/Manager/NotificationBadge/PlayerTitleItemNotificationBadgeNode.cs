/*
 * Badge node for one player title: it starts inactive only when a saved title-id set contains this
 * title, and every update sets its value to 1.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class PlayerTitleItemNotificationBadgeNode : NotificationBadgeNode
    {
        public PlayerTitleItemNotificationBadgeNode(HashSet<string> savedTitleIds, string titleId)
            : base(titleId, true, 0)
        {
            Active = !savedTitleIds.Contains(titleId);
        }

        public PlayerTitleItemNotificationBadgeNode(string titleId)
            : base(titleId, true, 0)
        {
            Active = true;
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            // The item lists are ignored, so the value stays 1 after every update.
            _notificationValue = 1;
        }
    }
}
