/*
 * Groups badges for buildings of the House subtype, one BuildingNotificationBadgeNode each, and
 * reports their sum as this node's value.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class BuildingsNotificationBadgeNode: NotificationBadgeNode
    {
        public BuildingsNotificationBadgeNode(BuildingFacade buildingFacade, GameItemFacade gameItemFacade)
            :base(null)
        {

            // The list is read only once, here, so houses added later get no node from this class.
            var houses = buildingFacade.GetBuildingsList(EBuildingSubtype.House);

            for (var i = 0; i < houses.Count; i++)
            {
                AddChild(new BuildingNotificationBadgeNode(houses[i]));
            }
        }

        /// <summary>
        /// No value of its own; UpdateStructure still refreshes each house node.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
