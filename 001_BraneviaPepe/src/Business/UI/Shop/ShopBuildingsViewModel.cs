/*
 * Drives the building list of the shop and highlights the current character's house in it. The
 * list is loaded from ShopFacade only when the animator callback fires after initialization, and
 * the highlight is recomputed one frame later; OnHide empties the list. The placement-result
 * listener is added in Awake and removed in OnDestroy, so it stays active while hidden and tracks
 * confirm or cancel events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Shop
{
	public class ShopBuildingsViewModel : ViewModel
	{
		private ShopFacade _shop;
		private CityFacade _city;

		public PropertyBinding<IEnumerable<BuildingDataInfo>> Buildings;
		public PropertyBinding<int> HighlightIndex;

		protected override void Awake()
		{
			base.Awake();
			MessageRouter.AddListener<BuildingPlacementResultMessage>(OnBuildingPlacement);
		}

		public override void OnShow()
		{
			Initialize();
			
			base.OnShow();

			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null)
			{
				// Turning the Canvas off and on again forces it to be rebuilt when the view is
				// shown.
				canvas.enabled = false;
				canvas.enabled = true;
			}

			Highlight();

			_shop.TrackShopEvent("buildings");
		}

		public override void OnHide()
		{
			base.OnHide();
			Buildings.Value = Enumerable.Empty<BuildingDataInfo>();
		}

		private bool _initialized;
		private void Initialize()
		{
			if (!_initialized)
			{
				_initialized = true;
				_shop = ServiceFactory.Instance.Resolve<ShopFacade>();
				_city = ServiceFactory.Instance.Resolve<CityFacade>();
			}
		}

		private void OnDestroy()
		{
			MessageRouter.RemoveListener<BuildingPlacementResultMessage>(OnBuildingPlacement);
		}

		private void OnBuildingPlacement(BuildingPlacementResultMessage obj)
		{
			// A placement result can arrive before OnShow, so the shop facade is resolved here as
			// well.
			Initialize();
			
			_shop.TrackShopEvent(obj.HasConfirmed ? "confirm_place_building" : "cancel_place_building");
		}

		public void AnimatorChangeDataDone(Animator parent, AnimatorStateInfo anim, int layer)
		{
			// Before initialization _shop is null, so the callback is ignored.
			if (_initialized)
			{
				Buildings.Value = _shop.Buildings;
				StartCoroutine(WaitAndHighlight());
			}
		}

		private IEnumerator WaitAndHighlight()
		{
			yield return null;
			Highlight();
		}

		private void Highlight()
		{
			var character = _city.GetCharacterData();
			// Index of the character's house id in the building ids, used only when the
			// character's first related region is the shop's current region; otherwise -1, and
			// IndexOf also gives -1 if the house is not listed. E.g. ids [a, b, c] with house b
			// gives 1.
			HighlightIndex.Value = character != null && Buildings.Value != null && character.GameItem.RelatedRegionList.FirstOrDefault() == _shop.GetCurrentRegionId() ? Buildings.Value.Select(i => i.GameItem.Id).ToList().IndexOf(character.HouseId) : -1;
		}
	}
}
