/*
 * Shows one toggle row in the alliance search results, with name, policy and flag. Selecting the
 * row, or showing it with StartSeleced set, invokes AllianceFacade.OnAllianceSearchRowSelected so
 * the details panel switches to this alliance.
 */
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceSearchRowViewModel : ToggleItemViewModel
	{
		public PropertyBinding<string> AllianceName;
		public PropertyBinding<EAlliancePolicy> Policy;
		public PropertyBinding<AllianceFlagSourceAndPaletteAssetIds> FlagSourceAndPaletteAssetIds;

		private AllianceFacade _allianceFacade;

		private SearchAllianceResult _searchAllianceResult;

		public override void SetData (object data)
		{
			// base.SetData is not called; the result is kept only in this field.
			_searchAllianceResult = data as SearchAllianceResult;
		}

		public override void OnShow ()
		{
			if (_allianceFacade == null) {
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade> ();
			}

			base.OnShow ();

			if (_searchAllianceResult == null) {
				return;
			}

			AllianceName.Value = _searchAllianceResult.Name;
			Policy.Value = _searchAllianceResult.Policy;

			// EndSearch in AllianceSearchViewModel marks only the first result, so that row
			// selects itself when the list appears.
			if (_searchAllianceResult.StartSeleced) {
				OnSelect ();
			}

			FlagSourceAndPaletteAssetIds.Value = new AllianceFlagSourceAndPaletteAssetIds (_searchAllianceResult.FlagSourceAssetId, _searchAllianceResult.FlagPaletteAssetId);
		}

		public override void OnSelect ()
		{
			base.OnSelect ();

			// The delegate is invoked only when it has subscribers, which
			// AllianceSearchDetailsViewModel adds while shown.
			if (_allianceFacade.OnAllianceSearchRowSelected != null) {
				_allianceFacade.OnAllianceSearchRowSelected (_searchAllianceResult);
			}
		}
	}
}
