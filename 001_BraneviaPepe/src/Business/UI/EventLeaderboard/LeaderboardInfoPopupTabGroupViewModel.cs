/*
 * Drives the three tab buttons of the leaderboard info popup, keeping one marked as selected and
 * switching to the UI state for the chosen tab. SetData stores the event info that every state
 * change passes on. It also shows the individual contribution tab only for alliance events. OnShow
 * reads the current UI state, so the highlight matches however the popup was opened.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public class LeaderboardInfoPopupTabGroupViewModel : ViewModel
    {
        public PropertyBinding<bool> IsEventDetailsButtonSelected = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsEventMilestonesButtonSelected = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsIndividualContributionButtonSelected = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsIndividualContributionButtonActive = new PropertyBinding<bool>();

        private EventLeaderboardInfo _eventLeaderboardInfo;
        
        public override void SetData(object data)
        {
            // Direct cast: data must be a non-null EventLeaderboardInfo, or this line or the next
            // throws.
            _eventLeaderboardInfo = (EventLeaderboardInfo)data;
            IsIndividualContributionButtonActive.Value = _eventLeaderboardInfo.IsAllianceEvent;
        }
        
        public override void OnShow()
        {
            // Each flag is true only when the UI manager is already in that tab's state; if none
            // matches, no tab appears selected.
            IsEventDetailsButtonSelected.Value = UIManagerUtils.IsAtUIState("LEADERBOARDS_INFO_EVENTS");
            IsEventMilestonesButtonSelected.Value = UIManagerUtils.IsAtUIState("LEADERBOARDS_INFO_MILESTONES");
            IsIndividualContributionButtonSelected.Value = UIManagerUtils.IsAtUIState("LEADERBOARDS_INDIVIDUAL_CONTRIBUTION");
        }

        public void OnEventDetailsButtonClick()
        {
            // Clicking the tab that is already selected does nothing, so the state change is not
            // repeated.
            if (!IsEventDetailsButtonSelected.Value)
            {
                IsEventDetailsButtonSelected.Value = true;
                IsEventMilestonesButtonSelected.Value = false;
                IsIndividualContributionButtonSelected.Value = false;
                // The same info object goes to every tab state, so all tabs describe the same
                // event.
                UIManager.Instance.ChangeState("LEADERBOARDS_INFO_EVENTS", _eventLeaderboardInfo);
            }
        }

        public void OnEventMilestonesButtonClick()
        {
            if (!IsEventMilestonesButtonSelected.Value)
            {
                IsEventDetailsButtonSelected.Value = false;
                IsEventMilestonesButtonSelected.Value = true;
                IsIndividualContributionButtonSelected.Value = false;
                UIManager.Instance.ChangeState("LEADERBOARDS_INFO_MILESTONES", _eventLeaderboardInfo);
            }
        }

        public void OnIndividualContributionButtonClick()
        {
            if (!IsIndividualContributionButtonSelected.Value)
            {
                IsEventDetailsButtonSelected.Value = false;
                IsEventMilestonesButtonSelected.Value = false;
                IsIndividualContributionButtonSelected.Value = true;
                UIManager.Instance.ChangeState("LEADERBOARDS_INDIVIDUAL_CONTRIBUTION", _eventLeaderboardInfo);
            }
        }
    }
}
