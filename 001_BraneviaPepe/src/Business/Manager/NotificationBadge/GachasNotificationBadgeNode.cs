/*
 * Acts as the parent of one GachaNotificationBadgeNode per gacha game item, and also as their
 * IActiveGachaNotificationBadgeProvider. It holds the player's gacha items from the inventory,
 * which the children read through GetActiveGachas when they compute their values. This list is
 * refilled at construction and whenever an inventory update brings a new gacha-type item.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class GachasNotificationBadgeNode : NotificationBadgeNode, IActiveGachaNotificationBadgeProvider
    {
        private readonly InventoryFacade _inventoryFacade;
        private readonly List<PlayerItemGachaPrioritization> _playerItemGachaPrioritizationList;
        
        public GachasNotificationBadgeNode(InventoryFacade inventoryFacade, GameItemFacade gameItemFacade)
        {
            _playerItemGachaPrioritizationList = new List<PlayerItemGachaPrioritization>();
            _inventoryFacade = inventoryFacade;
            // Filled before the children are made, as each computes its value from it.
            UpdateActiveGachaList();
            // The pooled recipe list is valid only inside this using block. Each child searches it
            // in its own constructor and keeps just the recipe it finds.
            using (var pooledList = PooledList<GIModel>.Get())
            {
                var gachaList = gameItemFacade.GetGameItemsByType(GameItemType.Gacha);
                gameItemFacade.GetGameItemsByTypeNonAlloc(GameItemType.RecipeOpenGacha, pooledList);
                for (var i = 0; i < gachaList.Count; i++)
                {
                    AddChild(new GachaNotificationBadgeNode(this, (GIGacha)gachaList[i], pooledList));
                }
            }
        }

        private void UpdateActiveGachaList()
        {
            _playerItemGachaPrioritizationList.Clear();
            // Cleared first so the refill does not carry over entries from the previous fill.
            _inventoryFacade.GetItemsByType(EPlayerItemType.Gacha, _playerItemGachaPrioritizationList);
        }

        protected override void UpdateNode(List<PlayerItem> newItems,
            List<string> removedItemIds)
        {
            if (newItems != null)
            {
                var maxLoop = newItems.Count;
                for (var i = 0; i < maxLoop; i++)
                {
                    // One new gacha item is enough to refill the whole list, so the loop stops at
                    // the first one. Removed item ids are not looked at here.
                    if (newItems[i].Type == EPlayerItemType.Gacha)
                    {
                        UpdateActiveGachaList();
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the held list itself, so callers see each later refill.
        /// </summary>
        public List<PlayerItemGachaPrioritization> GetActiveGachas()
        {
            return _playerItemGachaPrioritizationList;
        }
    }
}
