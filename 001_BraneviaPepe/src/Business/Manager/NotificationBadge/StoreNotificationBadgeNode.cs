/*
 * Mirrors one store's badged products as child nodes, using the product's base id as each child's
 * NodeId. The children are built in the constructor and rebuilt on any update that adds or removes
 * items. Each rebuild asks the StoreFacade for the currently active products of this store.
 * Children with no matching active product are removed, and nodes are added for active products
 * that are badged and not already present. Products without a BaseProduct are never matched or
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class StoreNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly PlayerItemStore _playerItemStore;
        private HashSet<string> _savedBadgeState;

        /// <summary>
        /// The node id is the store's player item id, which is what the shop node matches when
        /// pruning and deduplicating. The store must not be null, since its id is read before the
        /// body runs.
        /// </summary>
        public StoreNotificationBadgeNode(PlayerItemStore store, HashSet<string> savedBadgeState) : base(store.PlayerItemId)
        {
            _playerItemStore = store;
            _savedBadgeState = savedBadgeState;
            // Builds the initial children. The StoreFacade is resolved lazily here on first use.
            UpdateChildProducts(savedBadgeState);
        }

        private StoreFacade _cachedStoreFacade;
        private StoreFacade _storeFacade => _cachedStoreFacade ?? (_cachedStoreFacade = ServiceFactory.Instance.Resolve<StoreFacade>());

        protected override void UpdateNode(List<Business.Gameplay.Inventory.PlayerItem> newItems, List<string> removedItemIds)
        {
            // Updates that carry no new and no removed items leave the children untouched.
            if ((newItems != null && newItems.Count > 0) || (removedItemIds != null && removedItemIds.Count > 0))
                UpdateChildProducts(_savedBadgeState);
        }

        private void UpdateChildProducts(HashSet<string> savedBadgeState)
        {
            if (_playerItemStore == null) return;

            // The pooled list is disposed when the block ends, so neither it nor storeProducts may
            // be kept beyond this method.
            using (var storeProductsPooledList = PooledList<StoreProduct>.Get())
            {
                // Update node's children 
                List<StoreProduct> storeProducts = storeProductsPooledList;

                // Fills the pooled list with the store's active products instead of allocating a
                // new list.
                _storeFacade.GetActiveStoreProductsNonAlloc(_playerItemStore, storeProductsPooledList);

                // Remove products that are no longer available in store
                for (var childNode = _children.First; childNode != null;)
                {
                    var nextChildNode = childNode.Next;

                    // A child is kept only if some active product has a BaseProduct whose Id
                    // equals the child's NodeId.
                    if (!IsProductInStore(storeProducts, childNode.Value))
                    {
                        _children.Remove(childNode.Value);
                    }

                    childNode = nextChildNode;
                }

                // Add products from store to node if not already added and only if they are badged
                for (int i = 0; i < storeProducts.Count; i++)
                {
                    // Example: with active products P1 (badged), P2 (not badged) and P3 (badged,
                    // already a child), only P1 gets a new node.
                    if (!IsProductInChildren(_children, storeProducts[i]))
                    {
                        var product = storeProducts[i];
                        if (product?.BaseProduct != null && product.BaseProduct.IsBadged)
                            AddChild(new ProductNotificationBadgeNode(product, savedBadgeState));
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at once when the product has no BaseProduct, because no comparison can
        /// then succeed.
        /// </summary>
        private static bool IsProductInChildren(LinkedList<NotificationBadgeNode> children, StoreProduct product)
        {
            foreach (var child in children)
            {
                if (product.BaseProduct != null && string.Equals(child.NodeId, product.BaseProduct.Id))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsProductInStore(IList<StoreProduct> storeProducts, NotificationBadgeNode productNode)
        {
            for (int i = 0, storeProductsCount = storeProducts.Count; i < storeProductsCount; i++)
            {
                if (storeProducts[i].BaseProduct != null && string.Equals(storeProducts[i].BaseProduct.Id, productNode.NodeId))
                    return true;
            }

            return false;
        }
    }
}
