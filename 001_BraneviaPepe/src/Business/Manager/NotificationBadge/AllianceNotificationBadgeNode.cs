/*
 * Parent node that holds one AllianceEventNotificationBadgeNode per alliance live-ops event in the
 * inventory and rebuilds them when an alliance or live-ops update message arrives. Its own value
 * is never set, so it reports the sum of its children's values.
 */
using System.Collections.Generic;
using Branevia.Pepe.Assets.source.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.Messaging;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class AllianceNotificationBadgeNode : NotificationBadgeNode
    {
        private InventoryFacade _cachedInventoryFacade;

        public AllianceNotificationBadgeNode() 
            :base(null)
        {
            UpdateAllianceBadges();
            MessageRouter.AddListener<AllianceUpdatedMessage>(OnAllianceUpdated);
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
        }

        /// <summary>
        /// Resolves the InventoryFacade on first use and reuses the cached instance afterwards.
        /// </summary>
        private InventoryFacade _inventoryFacade => _cachedInventoryFacade ?? (_cachedInventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>());

        private void UpdateAllianceBadges()
        {
            var allEvents = _inventoryFacade.GetItemsByType<PlayerItemAllianceEvent>(EPlayerItemType.LiveOpsEvent);

            foreach (var piAllianceEvent in allEvents)
            {
                // Removes an existing child with the same id before the fresh one is added, so
                // repeated refreshes replace nodes rather than duplicate them; the break ends the
                // enumeration right after the removal.
                foreach (var node in _children)
                {
                    if (node.NodeId == piAllianceEvent.ItemId)
                    {
                        _children.Remove(node);
                        break;
                    }
                }
                // The new child computes its own value in its constructor.
                AddChild(new AllianceEventNotificationBadgeNode(piAllianceEvent));
            }

        }

        /// <summary>
        /// Unregisters the two handlers that the constructor registered.
        /// </summary>
        ~AllianceNotificationBadgeNode()
        {
            MessageRouter.RemoveListener<AllianceUpdatedMessage>(OnAllianceUpdated);
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
        }

        private void OnAllianceUpdated(AllianceUpdatedMessage obj)
        {
            UpdateAllianceBadges();
        }

        private void OnLiveOpsEventsUpdated(LiveOpsEventsUpdatedMessage obj)
        {
            UpdateAllianceBadges();
        }

        /// <summary>
        /// Nothing to recompute here; the message handlers rebuild the children, and
        /// UpdateStructure still refreshes each child.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
