/*
 * Keeps a list of one player-item type in step with the inventory. While enabled, it listens to
 * the inventory's item messages, applies removals and arrivals to itself, and calls back once for
 * each message that changed anything. While subscribed, the inventory's event holds a reference to
 * the handler until SetEnabled(false) removes it.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player's items of type T, kept up to date with the inventory while enabled: items the
    /// inventory receives are added (or kept, when already here), removed ones are dropped, and
    /// onUpdated is called after each change.
    /// </summary>
    public class UpToDatePlayerItemTypeList<T> : List<T> where T : PlayerItem
    {
        private readonly Action _onUpdated;
        private IPlayerInventory _inventory;
        private bool _enabled;

        public UpToDatePlayerItemTypeList(IEnumerable<T> items, Action onUpdated, bool enabled)
            : base(items)
        {
            // Null entries are dropped from the initial items so the handler's lambdas can read
            // PlayerItemId without checks.
            RemoveAll(i => i == null);
            _onUpdated = onUpdated;
            SetEnabled(enabled);
        }

        public void SetEnabled(bool enabled)
        {
            // This guard keeps the handler from being added twice, which would apply every message
            // twice. Because _enabled starts false, constructing with enabled false subscribes
            // nothing.
            if (_enabled == enabled)
            {
                return;
            }

            _enabled = enabled;
            if (_inventory == null)
            {
                // The inventory is resolved on the first real change of state and reused
                // afterwards.
                _inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            }

            if (enabled)
            {
                _inventory.InventoryListeners += OnInventoryItemsMessage;
            }
            else
            {
                _inventory.InventoryListeners -= OnInventoryItemsMessage;
            }
        }

        private void OnInventoryItemsMessage(InventoryItemsMessage message)
        {
            bool changed = false;
            if (message.RemovedItemIds != null && message.RemovedItemIds.Count > 0)
            {
                // Removals run before arrivals, so an id that is both removed and received in one
                // message ends up present.
                changed |= RemoveAll(i => message.RemovedItemIds.Contains(i.PlayerItemId)) > 0;
            }

            if (message.Items != null)
            {
                foreach (var received in message.Items)
                {
                    var item = received as T;
                    if (item == null)
                    {
                        continue;
                    }

                    int index = FindIndex(i => i.PlayerItemId == item.PlayerItemId);
                    if (index < 0)
                    {
                        Add(item);
                    }
                    else
                    {
                        // An item with a known id replaces the stored instance in its position:
                        // with [a, b], receiving a new b gives [a, b'], and this counts as a
                        // change even if nothing in it differs.
                        this[index] = item;
                    }

                    changed = true;
                }
            }

            if (changed && _onUpdated != null)
            {
                _onUpdated();
            }
        }
    }
}
