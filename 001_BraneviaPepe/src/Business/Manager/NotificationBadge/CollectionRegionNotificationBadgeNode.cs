/*
 * Groups the character badges of one region, keyed by the region's id. A character joins only when
 * its RegionData.HashId equals the region's HashId. A region with no matching characters gets no
 * children, and UpdateNode does nothing here.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CollectionRegionNotificationBadgeNode : NotificationBadgeNode
    {
        public CollectionRegionNotificationBadgeNode(GIRegion region, List<CharacterDataInfo> allCharacters, GameItemFacade gameItemFacade) : base(region.Id, false)
        {
            for (int i = 0; i < allCharacters.Count; i++)
            {
                if (region.HashId == allCharacters[i].RegionData.HashId)
                {
                    // Each matching character gets its own CharacterNotificationBadgeNode, and the
                    // same GameItemFacade is handed to each one.
                    AddChild(new CharacterNotificationBadgeNode(allCharacters[i], gameItemFacade));
                }
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
