using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player items of one kind, kept in step with the inventory while enabled: items of the
    /// kind that an inventory message brings are put in place of the ones with the same player
    /// item id (or added), removed ids are taken out, and onUpdated is called after each message
    /// that touched the list.
    /// </summary>
    public class UpToDatePlayerItemTypeList<T> : List<T> where T : PlayerItem
    {
        private readonly Action _onUpdated;
        private bool _enabled;

        public UpToDatePlayerItemTypeList(IEnumerable<T> items, Action onUpdated, bool enabled)
            : base(items)
        {
            RemoveAll(item => item == null);
            _onUpdated = onUpdated;
            SetEnabled(enabled);
        }

        public void SetEnabled(bool enabled)
        {
            if (enabled == _enabled)
            {
                return;
            }

            _enabled = enabled;
            if (enabled)
            {
                MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessage);
            }
            else
            {
                MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessage);
            }
        }

        private void OnInventoryItemsMessage(InventoryItemsMessage message)
        {
            bool changed = false;
            if (message.Items != null)
            {
                foreach (PlayerItem playerItem in message.Items)
                {
                    T item = playerItem as T;
                    if (item == null)
                    {
                        continue;
                    }

                    int index = FindIndex(current => current.PlayerItemId == item.PlayerItemId);
                    if (index >= 0)
                    {
                        this[index] = item;
                    }
                    else
                    {
                        Add(item);
                    }

                    changed = true;
                }
            }

            if (message.RemovedItemIds != null)
            {
                changed |= RemoveAll(item => message.RemovedItemIds.Contains(item.PlayerItemId)) > 0;
            }

            if (changed && _onUpdated != null)
            {
                _onUpdated();
            }
        }
    }
}
