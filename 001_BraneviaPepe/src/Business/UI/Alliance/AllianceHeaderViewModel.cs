/*
 * Drives the alliance header tabs: each selection switches the UI state and toggles the refresh
 * button. The refresh button raises a message that AllianceRecommendedViewModel answers by
 * fetching again.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Alliance.Messages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceHeaderViewModel : AllianceHeaderBaseViewModel
	{
		public PropertyBinding<bool> ShowRefreshButton;
		public AllianceHeaderViewModel ()
        {
        }

		public void RefreshRecommendedAlliancesClick ()
		{
			MessageRouter.RaiseMessage (new GetRecommendendAlliancesMessage ());
		}

        public override void OnShow()
        {
            base.OnShow();

            // Refresh shows only for the recommended list, which is visible on show and restored
            // by OnSelectedRecommended.
            ShowRefreshButton.Value = true;
		}

		public void OnSelectedRecommended ()
		{
			ShowRefreshButton.Value = true;

			UIManager.Instance.ChangeState ("ALLIANCE_RECOMMENDED");
		}

		public void OnSelectedSearch ()
		{
			ShowRefreshButton.Value = false;

			UIManager.Instance.ChangeState ("ALLIANCE_SEARCH");
		}

		public void OnSelectedCreate ()
		{
			ShowRefreshButton.Value = false;

			UIManager.Instance.ChangeState ("ALLIANCE_CREATE");
		}

		/// <summary>
		/// Global chat hides the refresh button but changes no UI state here.
		/// </summary>
		public void OnSelectedGlobalChat ()
		{
			ShowRefreshButton.Value = false;
		}
	}
}
