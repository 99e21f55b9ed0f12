/*
 * Shows the recommended alliances list, fetched from AllianceFacade each time the view is shown
 * and again on every GetRecommendendAlliancesMessage from the header's refresh button. The fetch
 * callback drives the loading and empty-state bindings, and alliance errors reset them.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Alliance.Messages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using System.Collections.Generic;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceRecommendedViewModel : ViewModel
	{
		private AllianceFacade _allianceFacade;

		public PropertyBinding<bool> IsLoadingAlliancesList;
		public PropertyBinding<List<SearchAllianceResult>> RecommendedAlliancesList;
		public PropertyBinding<bool> NoAlliancesFound;

		public override void OnShow ()
		{
			if (_allianceFacade == null) {
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade> ();
			}

			base.OnShow ();

			// Listeners are added after the first fetch and removed in OnHide, so refresh requests
			// are handled only while this list is visible.
			GetRecommendedAlliances ();
			MessageRouter.AddListener<AllianceErrorNotificationMessage> (OnAllianceError);
			MessageRouter.AddListener<GetRecommendendAlliancesMessage> (OnGetRecommendedAlliances);
		}

		public override void OnHide()
		{
			base.OnHide();
			MessageRouter.RemoveListener<AllianceErrorNotificationMessage> (OnAllianceError);
			MessageRouter.RemoveListener<GetRecommendendAlliancesMessage> (OnGetRecommendedAlliances);
		}

		public void GetRecommendedAlliances ()
		{
			// The empty state is cleared before loading so it never shows together with the
			// loading flag. The callback sets it true only for a zero-count result.
			NoAlliancesFound.Value = false;
			IsLoadingAlliancesList.Value = true;
			_allianceFacade.GetRecommendedAlliances ((obj) => {
				IsLoadingAlliancesList.Value = false;
				RecommendedAlliancesList.Value = obj;
				NoAlliancesFound.Value = obj.Count <= 0;
			});
		}

		/// <summary>
		/// On error the previous list stays bound, and neither the loading nor the empty state is
		/// shown.
		/// </summary>
		private void OnAllianceError (AllianceErrorNotificationMessage obj)
		{
			IsLoadingAlliancesList.Value = false;
			NoAlliancesFound.Value = false;
		}

		private void OnGetRecommendedAlliances (GetRecommendendAlliancesMessage message)
		{
			GetRecommendedAlliances ();
		}
	}
}
