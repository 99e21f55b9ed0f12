/*
 * Wraps the reatomizer store in a badge that holds at most one StoreNotificationBadgeNode child.
 * Construction looks the store up by its fixed id; if it is not in the inventory yet, the field
 * stays null and every later UpdateNode call repeats the lookup. Once the store is found, the
 * child is rebuilt from scratch only when a Token item arrives.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class StaticStoreNotificationBadge : NotificationBadgeNode
    {
        private PlayerItemStore _reatomizerStore;

        public StaticStoreNotificationBadge()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Passing null for both lists sends the call straight to the lookup branch, because
            // the store field is still unset.
            UpdateNode(null, null);
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            if (_reatomizerStore != null)
            {
                if (newItems == null)
                    return;

                // Here i holds the count and j is the index. The break means the child is rebuilt
                // at most once per update, however many Token items arrive.
                for (int i = newItems.Count, j = 0; j < i; j++)
                {
                    if (newItems[j].Type != EPlayerItemType.Token) continue;

                    //Store token bundle are unlocked yet, we need to add the notification children
                    _children.Clear();
                    // No saved badge set is passed, so the reatomizer store node and its products
                    // get null instead of the shop's shared set.
                    AddChild(new StoreNotificationBadgeNode(_reatomizerStore, null));
                    break;
                }

                return;
            }

            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _reatomizerStore = inventoryFacade.GetItemByPlayerItemId(StoreFacade.StaticReatomizerStoreId) as PlayerItemStore;
            // The store is not owned yet, so no child is added. The field stays null, and the next
            // update tries the lookup again.
            if (_reatomizerStore == null) return;

            AddChild(new StoreNotificationBadgeNode(_reatomizerStore, null));
        }
    }
}
