/*
 * Keeps the list of event leaderboard tabs filled from the facade. OnShow resolves the facade,
 * fills the bound list and subscribes to the facade's list-changed event, and OnHide unsubscribes.
 * ResetData rebuilds the list from scratch only when a non-competitive tab has reached the Ended
 * state. Each update forces a binding notification, because the list object can stay the same.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
	public class EventLeaderboardTabGroupViewModel : ViewModel
    {
        public ViewModel.PropertyBinding<List<EventLeaderboardInfo>> EventLeaderboardTabs;

        private EventLeaderboardFacade _eventLeaderboardFacade;

        //--------------------------------------------------------------------------
        
        public EventLeaderboardTabGroupViewModel()
        {
            // The list starts out empty, so ResetData can loop over it before the first OnShow.
            EventLeaderboardTabs.Value = new List<EventLeaderboardInfo>();
        }

        //--------------------------------------------------------------------------

        public override void ResetData(object data)
        {
            base.ResetData(data);

            bool forceUpdate = false;
            for (int i = 0; i < EventLeaderboardTabs.Value.Count; ++i)
            {
                // The flag is overwritten on each pass, but the break stops the loop as soon as it
                // is true. It therefore ends true when any non-competitive tab has Ended.
                forceUpdate = !EventLeaderboardTabs.Value[i].IsCompetitive && EventLeaderboardTabs.Value[i].State == EEventLeaderboardState.Ended;
                if (forceUpdate)
                    break;                
            }
            
            if (forceUpdate)
            {
                var up = new List<EventLeaderboardInfo>();
                // A new list is filled and assigned here, instead of refilling the bound one, and
                // the notification is still forced afterwards.
                _eventLeaderboardFacade.GetEventLeaderboards(up, true);
                EventLeaderboardTabs.Value = up;
                EventLeaderboardTabs.ForceBindingNotification();
            }
        }

        //--------------------------------------------------------------------------

        public override void OnShow()
        {
            base.OnShow();

            if (_eventLeaderboardFacade == null)
                _eventLeaderboardFacade = Frictionless.ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();

            UpdateLeaderboardsList();

            // The listener is added after the first fill, and OnHide removes the same method, so a
            // hidden tab group stops reacting to list changes.
            _eventLeaderboardFacade.AddEventListChangedListener(UpdateLeaderboardsList);
        }

        //--------------------------------------------------------------------------

        public override void OnHide()
        {
            base.OnHide();

            // If the group was never shown, the facade was never resolved and there is no listener
            // to remove.
            if (_eventLeaderboardFacade == null)
                return;

            _eventLeaderboardFacade.RemoveEventListChangedListener(UpdateLeaderboardsList);            
        }

        //--------------------------------------------------------------------------

        private void UpdateLeaderboardsList()
        {
            // The bound list object itself is handed to the facade, so the binding's reference
            // does not change; ForceBindingNotification is what announces the update.
            _eventLeaderboardFacade.GetEventLeaderboards(EventLeaderboardTabs.Value, true);
            EventLeaderboardTabs.ForceBindingNotification();
        }
    }
}
