/*
 * Computes the badge count for a single alliance event by re-scanning the player's live-ops events
 * on every refresh. UpdateNotificationValue runs from the constructor and from each UpdateNode
 * call, and it resolves the alliance and live-ops facades anew each time. It finds the player
 * event whose ItemId matches the wrapped one, then the alliance's shared record with the same id,
 * and counts the event only when both its state and its reward tier qualify.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    /// <summary>
    /// Leaf badge for one alliance event. Its value is 1 when the player can claim this event
    /// right now, and 0 otherwise.
    /// </summary>
    public class AllianceEventNotificationBadgeNode : NotificationBadgeNode
    {
        /// <summary>
        /// Only its ItemId is read here; the state and tier are taken from the event list fetched
        /// on each refresh.
        /// </summary>
        private readonly PlayerItemAllianceEvent _piAllianceEvent;

        public AllianceEventNotificationBadgeNode(PlayerItemAllianceEvent piAllianceEvent)
            : base(piAllianceEvent.ItemId)
        {
            _piAllianceEvent = piAllianceEvent;
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            // Fetches the player's live-ops events with the Unknown state argument; the loop below
            // does its own filtering.
            var allianceEvents = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>().GetPlayerEvents(ELiveOpsEventState.Unknown);

            var numberOfNotifications = 0;

            foreach (var iAllianceEvent in allianceEvents)
            {
                var allianceEvent = iAllianceEvent as PlayerItemAllianceEvent;

                // Events that are not alliance events fail the cast and are skipped, as are
                // alliance events with another id.
                if (allianceEvent == null || allianceEvent.ItemId != _piAllianceEvent.ItemId)
                {
                    continue;
                }

                var alliance = allianceFacade.PlayerItemAlliance;

                // With no alliance present, nothing can be counted, so the badge stays 0.
                if (alliance == null)
                {
                    continue;
                }

                SharedItemAllianceEvent sharedAlianceEvent = null;

                // Linear search for the alliance's shared record whose EventId equals this event's
                // ItemId; the first match wins.
                foreach (var allianceAllianceEvent in alliance.Events)
                {
                    if (allianceAllianceEvent.EventId != allianceEvent.ItemId)
                    {
                        continue;
                    }

                    sharedAlianceEvent = allianceAllianceEvent;
                    break;
                }

                if (sharedAlianceEvent == null)
                {
                    continue;
                }

                var giAllianceEvent = allianceEvent.GetGameItem<Core.PepePlatform.Services.GameItem.Model.GIAllianceEvent>();

                // The keys of the game item's Rewards dictionary are passed as the tier indices to
                // choose from.
                var indices = new List<int>(giAllianceEvent.Rewards.Keys);

                var currentEventTier = allianceFacade.GetCurrentAllianceEventRewardTier(sharedAlianceEvent, indices);

                var itemState = allianceEvent.GetCurrentState();

                // Adds 1 only when the state is Claim and the tier Level is above 0, so Claim with
                // Level 0 adds nothing; two list entries with the same ItemId would each add.
                numberOfNotifications += (itemState == ELiveOpsEventState.Claim && currentEventTier.Level > 0) ? 1 : 0;
            }

            // Assigned only after the full scan, replacing the previous value as a whole.
            _notificationValue = numberOfNotifications;
        }
    }
}
