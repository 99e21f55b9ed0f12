/*
 * Keeps the shop's badge subtree in step with the player's store items. It holds one
 * StoreNotificationBadgeNode per owned store, plus a single StaticStoreNotificationBadge for the
 * reatomizer store, which is always kept out of the per-store nodes. The same saved badge set is
 * shared by reference with every store node it creates, and they pass it on to their product
 * nodes. On each inventory update it drops store nodes whose store item no longer resolves, adds
 * nodes for newly received stores, removes any gacha badge and makes sure the static badge exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class ShopNotificationBadgeNode : NotificationBadgeNode
    {
        /// <summary>
        /// Shared reference to the saved badge set. It is handed unchanged to every store child
        /// created here.
        /// </summary>
        private HashSet<string> _savedBadgeState;

        public ShopNotificationBadgeNode(HashSet<string> savedBageState)
        {
            // Sets the base class's filter flag before any child is added.
            _isFilterNode = true;

            _savedBadgeState = savedBageState;
            var storeItems = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Store);

            // The static badge is added before the loop, so it is the first child after
            // construction.
            AddChild(new StaticStoreNotificationBadge());
            for (int i = 0, count = storeItems.Count; i < count; i++)
            {
                if (storeItems[i].PlayerItemId == StoreFacade.StaticReatomizerStoreId) continue; //Static reatomizer is included separately
                AddChild(new StoreNotificationBadgeNode(storeItems[i] as PlayerItemStore, _savedBadgeState));
            }
        }

        private InventoryFacade _cachedInventoryFacade;
        /// <summary>
        /// Resolves the InventoryFacade on first use and caches it for later calls.
        /// </summary>
        private InventoryFacade _inventoryFacade => _cachedInventoryFacade ?? (_cachedInventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>());

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateVolatileChildren(newItems);
        }

        /// <summary>
        /// Runs in four steps, and their order matters. Stale store nodes are pruned first, then
        /// new stores are added, then gacha badges are removed, and finally the static badge is
        /// restored. A null newItems returns after the first step, so the last two steps are
        /// skipped on that call.
        /// </summary>
        private void UpdateVolatileChildren(List<PlayerItem> newItems)
        {
            // Remove locked stores in our data that aren't on player items
            for (var storeNode = _children.First; storeNode != null;)
            {
                // Next is read before any removal, because removing a node from a LinkedList
                // detaches it and leaves its Next null.
                var nextStoreNode = storeNode.Next;
                if (storeNode.Value is StoreNotificationBadgeNode storeNotification)
                {
                    // A store node is dropped once the inventory no longer returns an item with
                    // its id. Only StoreNotificationBadgeNode children are checked.
                    if (_inventoryFacade.GetItemByPlayerItemId(storeNotification.NodeId) == null)
                    {
                        _children.Remove(storeNotification);
                    }
                }
                storeNode = nextStoreNode;
            }

            // Add unlockable stores from inventory facade
            if (newItems == null)
                return;

            for (int i = 0; i < newItems.Count; i++)
            {
                // Example: if newItems holds stores "A" and "B" and a child with id "A" already
                // exists, only "B" gets a new node. Non-store items and the reatomizer id are
                // ignored.
                if (newItems[i] is PlayerItemStore playerStore && playerStore.PlayerItemId != StoreFacade.StaticReatomizerStoreId)
                {
                    if (!IsStoreInChildren(_children, playerStore))
                        AddChild(new StoreNotificationBadgeNode(playerStore, _savedBadgeState));
                }
            }

            // Remove legacy gacha store badge (we now use buyables store node in gacha windows)
            for (var node = _children.First; node != null;)
            {
                var nextNode = node.Next;
                if (node.Value is GachaNotificationBadgeNode gachaStoreNode)
                {
                    _children.Remove(node);
                }
                node = nextNode;
            }

            // Added only when no static reatomizer badge is present.
            if (!_children.Any(n => n is StaticStoreNotificationBadge))
                AddChild(new StaticStoreNotificationBadge());
        }

        /// <summary>
        /// Compares the store id against the NodeId of every child, of any node type, using ordinal
        /// string equality. A null store returns false.
        /// </summary>
        private static bool IsStoreInChildren(LinkedList<NotificationBadgeNode> children, PlayerItemStore playerStore)
        {
            if (playerStore != null)
            {
                foreach (var node in children)
                {
                    if (string.Equals(playerStore.PlayerItemId, node.NodeId, StringComparison.Ordinal))
                        return true;
                }
            }

            return false;
        }
    }
}
