/*
 * Keeps the joined alliance's activity list in step with live-ops events. While the view is shown,
 * it listens for LiveOpsEventsUpdatedMessage, reloads the player's alliance events and republishes
 * them only if they changed. HasActivities mirrors whether the list is non-empty.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class JoinedAllianceActivitiesViewModel : ViewModel
    {
        public PropertyBinding<List<PlayerItemAllianceEvent>> Activities;
        public PropertyBinding<bool> HasActivities;
        
        public override void OnShow()
        {
            base.OnShow();
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
            
            UpdateActivities(AllianceFacade.GetPlayerAllianceEvents());
        }

        public override void OnHide()
        {
            // Removing the listener pairs with the subscription in OnShow, so a hidden view gets
            // no more updates.
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
            base.OnHide();
        }

        private void OnLiveOpsEventsUpdated(LiveOpsEventsUpdatedMessage obj)
        {
            List<PlayerItemAllianceEvent> newList = AllianceFacade.GetPlayerAllianceEvents();
            List<PlayerItemAllianceEvent> currentList = Activities.Value;
            // Order is ignored: a current list of [A, B] and a new list of [B, A] count as
            // unchanged and skip the rebind. Items are matched by Contains, so by their Equals.
            if (currentList != null && 
                currentList.TrueForAll(p => newList.Contains(p)) && 
                currentList.Count == newList.Count)
            {
                return;
            }
            
            UpdateActivities(newList);
        }

        private void UpdateActivities(List<PlayerItemAllianceEvent> playerAllianceEvents)
        {
            Activities.Value = playerAllianceEvents;
            HasActivities.Value = playerAllianceEvents.Count > 0;
        }
    }
}
