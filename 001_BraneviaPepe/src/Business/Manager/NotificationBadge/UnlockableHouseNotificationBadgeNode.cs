/*
 * Shows a badge of 1 while a character is unlocked but has no house, and 0 otherwise. The value is
 * set at construction and recomputed only when a new item matches the character's game item id or
 * house id. Removed items never trigger a recompute.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class UnlockableHouseNotificationBadgeNode : NotificationBadgeNode
    {
        private CharacterDataInfo _character;
        public UnlockableHouseNotificationBadgeNode(CharacterDataInfo character) : base(character.GameItem.Id)
        {
            _character = character;

            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            // Example: an unlocked character with no house gives 1, and once a house is obtained
            // it gives 0. A locked character always gives 0.
            _notificationValue = _character.Unlocked && !_character.HasHouse() ? 1 : 0;
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            if (newItems != null && newItems.Exists(item => item.ItemId == _character.GameItem.Id || item.ItemId == _character.HouseId))
                UpdateNotificationValue();
        }
    }
}
