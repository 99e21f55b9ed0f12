/*
 * On show, fills the selection screen's header from the shared selection service. In a
 * region-related context with a selected bank, it uses that bank's small region icon and a title
 * key built from the bank name. It then shows the team power and subscribes to selection updates
 * so the power is recalculated on each change. OnHide removes that handler.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public class CharacterSelectionViewModel : ViewModel
	{
		public PropertyBinding<string> Title;
		public PropertyBinding<Sprite> RegionIcon;
		public PropertyBinding<bool> IsRegionRelated;
		public PropertyBinding<int> TotalSelectedPower;

		public override void OnShow()
		{
			base.OnShow();

			var selectionService = ServiceFactory.Instance.Resolve<CharacterSelectionService>();

			var contextTitleKey = selectionService.ContextTitleKey;

			if (selectionService.IsContextRegionRelated)
			{
				// If no bank is selected, the plain context title key is kept and RegionIcon is
				// left as it was.
				var currentRegion = ServiceFactory.Instance.Resolve<BankFacade>().GetSelectedBank();

				if (currentRegion != null)
				{
					RegionIcon.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetGameItemSetupIconById(currentRegion.RegionId, AssetFacade.EIconType.Small);
					// A bank named "North" gives the key "North_name".
					contextTitleKey = $"{currentRegion.Name}_name";
				}
			}

			Title.Value = contextTitleKey;

			IsRegionRelated.Value = selectionService.IsContextRegionRelated;

			UpdateTotalPower();

			// Subscribing after the first power update means later changes refresh the total
			// without repeating the initial work.
			selectionService.OnSelectionUpdate += OnSelectedCharactersUpdated;
		}

		public override void OnHide()
		{
			var selectionService = ServiceFactory.Instance.Resolve<CharacterSelectionService>();

			selectionService.OnSelectionUpdate -= OnSelectedCharactersUpdated;

			base.OnHide();
		}

		void OnSelectedCharactersUpdated()
		{
			UpdateTotalPower();
		}

		void UpdateTotalPower()
		{
			var selectionService = ServiceFactory.Instance.Resolve<CharacterSelectionService>();

			TotalSelectedPower.Value = selectionService.GetTeamPower();
		}
	}
}
