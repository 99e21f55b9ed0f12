/*
 * Sets a character's badge to 1 when CanUpgradeQuality is true and to 0 otherwise. The value is
 * computed once in the constructor and again on every UpdateNode call, whatever items changed.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CharacterQualityNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly CharacterDataInfo _characterDataInfo;
        
        public CharacterQualityNotificationBadgeNode(CharacterDataInfo characterDataInfo) : base(characterDataInfo.GameItem.Id, false)
        {
            _characterDataInfo = characterDataInfo;
            // Computing the value here gives the node one before any inventory update arrives.
            UpdateNotificationValue();
        }
        
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            _notificationValue = _characterDataInfo.CanUpgradeQuality ? 1 : 0;
        }
    }
}
