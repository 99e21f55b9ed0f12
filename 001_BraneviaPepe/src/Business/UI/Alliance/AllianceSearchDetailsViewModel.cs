/*
 * Shows details for the alliance row selected in the search results. It hooks
 * AllianceFacade.OnAllianceSearchRowSelected while shown, fills the shared bindings through the
 * base class, and derives which single join status applies to the player.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceSearchDetailsViewModel : AllianceSearchResultBaseViewModel
	{
		public PropertyBinding<bool> IsFreeToJoin;
		public PropertyBinding<bool> IsFull;
		public PropertyBinding<bool> IsNoMinLevel;
		public PropertyBinding<bool> IsNoMinTrophy;
		public PropertyBinding<int> MinLevel;
		public PropertyBinding<int> MinTrophy;

		private InventoryFacade _inventoryFacade;

		public override void OnShow ()
		{
			base.OnShow ();
			// base.OnShow runs first because it resolves the _allianceFacade this subscription
			// uses.
			_allianceFacade.OnAllianceSearchRowSelected += OnAllianceSearchRowSelected;
		}

		public override void OnHide()
		{
			base.OnHide();
			_allianceFacade.OnAllianceSearchRowSelected -= OnAllianceSearchRowSelected;
		}

		private void OnAllianceSearchRowSelected (SearchAllianceResult searchAllianceResult)
		{
			if (_inventoryFacade == null) {
				_inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade> ();
			}

			// LoadSearchResultData must run before the checks below, because it loads the
			// _giAllianceConfig that supplies MaxAllianceSize.
			SetData (searchAllianceResult);
			LoadSearchResultData ();

			MinLevel.Value = searchAllianceResult.MinimumEntryLevel;
			MinTrophy.Value = searchAllianceResult.MinimumRequiredTrophies;

			var isFull = searchAllianceResult.NumberOfPlayers >= _giAllianceConfig.MaxAllianceSize;
			var hasMinimumLevel = _inventoryFacade.PlayerExperience.Level >= MinLevel.Value;
			var hasMinimumTrophy = _inventoryFacade.Currency.Trophy >= MinTrophy.Value;

			// Exactly one of the four flags ends true, checked in the order full, level, trophies.
			// Example: 20 of 20 members gives only IsFull even if the player also lacks the level.
			// With 5 members and player level 8 against a minimum of 10, only IsNoMinLevel is set.
			IsFull.Value = isFull;
			IsNoMinLevel.Value = !isFull && !hasMinimumLevel;
			IsNoMinTrophy.Value = !isFull && hasMinimumLevel && !hasMinimumTrophy;
			IsFreeToJoin.Value = !isFull && hasMinimumLevel && hasMinimumTrophy;
		}
	}
}
