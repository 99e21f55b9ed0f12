/*
 * Builds the collection badge tree with one region child for each Region game item. Each region
 * child receives the full character list and picks its own characters from it. The region list
 * comes from PooledList.Get inside a using block, so it is disposed as soon as the children are
 * built and must not be kept.
 */
using System.Collections.Generic;

using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CollectionNotificationBadgeNode : NotificationBadgeNode
    {
        public CollectionNotificationBadgeNode(GameItemFacade gameItemFacade, List<CharacterDataInfo> allCharacters) : base(null, false)
        {
            using (PooledList<GIModel> regions = PooledList<GIModel>.Get())
            {
                gameItemFacade.GetGameItemsByTypeNonAlloc(GameItemType.Region, regions);
                for (int i = 0; i < regions.Count; i++)
                {
                    // The cast expects every item returned for GameItemType.Region to be a
                    // GIRegion. Any other type throws InvalidCastException here.
                    AddChild(new CollectionRegionNotificationBadgeNode((GIRegion) regions[i], allCharacters, gameItemFacade));
                }
            }
        }
		
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
