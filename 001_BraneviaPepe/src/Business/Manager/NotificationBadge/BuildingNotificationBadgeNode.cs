/*
 * Leaf badge for one building, keyed by its game item id, that shows 1 when the building can be
 * bought and 0 otherwise; the value is recomputed at construction and on each UpdateNode.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class BuildingNotificationBadgeNode: NotificationBadgeNode
    {
        private readonly BuildingDataInfo _buildingDataInfo;

        public BuildingNotificationBadgeNode(BuildingDataInfo buildingDataInfo) 
            : base(buildingDataInfo.GameItem.Id)
        {
            _buildingDataInfo = buildingDataInfo;
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            // Reset first, so a building that no longer qualifies drops back to 0.
            _notificationValue = 0;

            // All three flags must be true; any one of them false leaves the value at 0.
            if (_buildingDataInfo.HasAnyAvailableOwner && _buildingDataInfo.IsPurchaseAvailable && _buildingDataInfo.CanPurchase)
            { 
                _notificationValue = 1;
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }
    }
}
