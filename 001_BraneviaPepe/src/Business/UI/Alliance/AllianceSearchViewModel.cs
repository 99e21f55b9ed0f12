/*
 * Runs the alliance search screen: it resets the query and results on entry, trims the query and
 * sends it to AllianceFacade, and prepares the returned list so its first row starts selected. The
 * reset runs both in OnShow and from UIManager's before-state-change event for ALLIANCE_SEARCH,
 * which is hooked from Awake to OnDestroy. An alliance error ends the loading state by passing the
 * current list back through EndSearch.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.UI.Base;
using System.Collections.Generic;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceSearchViewModel : ViewModel
	{
		private AllianceFacade _allianceFacade;

		public PropertyBinding<string> Query;
		public PropertyBinding<bool> IsLoadingAlliancesList;
		public PropertyBinding<List<SearchAllianceResult>> SearchAllianceList;
		public PropertyBinding<bool> NoAlliancesFound;
		public PropertyBinding<bool> HideRowDetails;

		protected override void Awake ()
		{
			base.Awake ();
			UIManager.Instance.OnBeforeViewStateChange += OnBeforeViewStateChange;
		}

		private void OnDestroy ()
		{
			UIManager.Instance.OnBeforeViewStateChange -= OnBeforeViewStateChange;
		}

		public override void OnShow ()
		{
			if (_allianceFacade == null) {
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade> ();
			}

			base.OnShow ();
			CleanAllianceSearchValues ();
			MessageRouter.AddListener<AllianceErrorNotificationMessage> (OnAllianceError);
		}

		public override void OnHide ()
		{
			base.OnHide ();
			MessageRouter.RemoveListener<AllianceErrorNotificationMessage> (OnAllianceError);
		}

		public void SearchAlliancesClick ()
		{
			IsLoadingAlliancesList.Value = true;
			NoAlliancesFound.Value = false;
			// Details stay hidden while a search runs, so a previous selection does not show
			// against the new results.
			HideRowDetails.Value = true;

			// The trimmed text is written back to Query, so the bound field shows exactly what was
			// sent.
			Query.Value = Pepe.Common.MVVM.Bindings.InputFieldBinding.SafeTrim (Query.Value);
			
			_allianceFacade.DoSearchAlliances (Query.Value, EndSearch);
		}

		private void OnBeforeViewStateChange (string oldUIState, string newUIState, int layer, object context)
		{
			if (newUIState == "ALLIANCE_SEARCH")
			{
				CleanAllianceSearchValues ();
			}
		}

		private void OnAllianceError (AllianceErrorNotificationMessage obj)
		{
			// Reuses EndSearch with the current list; after a reset that list is empty, so the
			// empty state turns on.
			EndSearch (SearchAllianceList.Value);
		}

		private void CleanAllianceSearchValues ()
		{
			Query.Value = string.Empty;
			SearchAllianceList.Value = new List<SearchAllianceResult> ();
			HideRowDetails.Value = true;
			NoAlliancesFound.Value = false;
		}

		private void EndSearch (List<SearchAllianceResult> searchAllianceResults)
		{
			IsLoadingAlliancesList.Value = false;
			// Empty results show the empty state and hide details, while any results show details.
			// Example: 3 results give NoAlliancesFound false and HideRowDetails false.
			NoAlliancesFound.Value = HideRowDetails.Value = searchAllianceResults.Count <= 0;

			if (!NoAlliancesFound.Value) {

				// Every flag is cleared first so only index 0 ends up marked. That row then calls
				// OnSelect when shown, which fills the details panel.
				for (int i = 0; i < searchAllianceResults.Count; i++) {
					searchAllianceResults[i].StartSeleced = false;
				}

				searchAllianceResults[0].StartSeleced = true;
			}

			SearchAllianceList.Value = searchAllianceResults;
		}
	}
}
