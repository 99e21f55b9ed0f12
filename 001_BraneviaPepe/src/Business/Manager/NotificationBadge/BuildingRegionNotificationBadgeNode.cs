/*
 * Groups the building badges of one region, keyed by the region id, with one child for each
 * building the facade lists for that region at construction.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class BuildingRegionNotificationBadgeNode : NotificationBadgeNode
    {
        public BuildingRegionNotificationBadgeNode(GIRegion region, BuildingFacade buildingFacade)
            :base(region.Id)
        {
            var buildings = buildingFacade.GetBuildingsListByRegionId(region.Id);

            for (var i = 0; i < buildings.Count; i++)
            {
                AddChild(new BuildingNotificationBadgeNode(buildings[i]));
            }
        }

        /// <summary>
        /// No children are added after construction; updates only refresh the existing building
        /// nodes.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
