/*
 * Shows one region tab of the building shop: owned against total houses for the region, its name,
 * or its level text while locked, and a notification badge. OnShow resolves the services and the
 * region once from the serialized _regionId, refreshes the data and, when the region is unlocked
 * and is the shop's current region, selects the tab after half a second. Inventory messages that
 * contain the region item refresh the data while shown. A user selection of a different region
 * tells ShopFacade to switch and tracks the change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Messaging;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Business.UI.Shop
{
	public class ShopBuildingsRegionItemViewModel : ToggleItemViewModel
	{
		private ShopFacade _shopFacade;
		private InventoryFacade _inventoryFacade;
		private LocalizationService _localeService;
		private GIRegion _region;

		/// <summary>
		/// Set from serialized data; used both as the region game item id and as the inventory item
		/// whose presence unlocks the tab.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private string _regionId;
		
		public PropertyBinding<string> Items;
		public PropertyBinding<string> Name;
		public PropertyBinding<bool> Blocked;
		public PropertyBinding<IEnumerable<string>> NotificationText;
		public PropertyBinding<bool> ForestRegionButtonBinding;
		public override void OnShow()
		{
			Initialize();

			base.OnShow();

			UpdateData();
			SetupSelection(true);
			
			MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
		}

		private bool _initialized;
		private void Initialize()
		{
			if (!_initialized)
			{
				_initialized = true;
				_shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();
				_inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
				_localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
				_region = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_regionId, GameItemType.Region) as GIRegion;
			}
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
			
			base.OnHide();
		}
        
		private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
		{
			// Only messages that contain the region item itself cause a refresh; house counts are
			// not recomputed for other items.
			if (_region != null && obj.Items.Any(i => i.ItemId == _region.Id))
			{
				UpdateData();
			}
		}

		private void SetupSelection(bool force)
		{
			// force skips the IsSelected check, so OnShow reselects even a selected tab, while the
			// animator callback only selects an unselected one.
			if (force || IsSelected == false)
			{
				if (Blocked.Value == false && _shopFacade.GetCurrentRegionId() == _regionId)
				{
					EventProxy.StartCoroutine(SelectCoroutine());
				}
			}
		}

		private IEnumerator SelectCoroutine()
		{
			yield return new WaitForSeconds(0.5f);
			// Calls base.OnSelect directly, so this delayed selection neither switches the shop
			// region nor tracks an event.
			base.OnSelect();
		}

		private void UpdateData()
		{
			// The region is locked while the inventory holds no item with the region id.
			Blocked.Value = _inventoryFacade.GetItem(_regionId) == null;

			int totalHouses = 0;
			int houseItemsOnInventory = 0;
			
			var buildingsList = ServiceFactory.Instance.Resolve<BuildingFacade>().GetBuildingsList(EBuildingSubtype.House);
			for (int i = 0; i < buildingsList.Count; i++)
			{
				var buildingData = buildingsList[i];

				// An empty _regionId counts every house; otherwise only houses listing this region
				// count. E.g. 5 matching houses with 2 owned gives "2/5".
				if (string.IsNullOrEmpty(_regionId) || buildingData.GameItem.RelatedRegionList.Contains(_regionId))
				{
					totalHouses++;
					if (buildingData.PlayerItem != null)
					{
						houseItemsOnInventory++;
					}
				}
			}
			
			
			Items.Value = houseItemsOnInventory + "/" + totalHouses;

			if (Blocked.Value)
			{
				Name.Value = _localeService.GetRegionFormattedLevel(_region);
				NotificationText.Value = null;
			}
			else
			{
				// The lowercased region name is the localization key, or an empty string when the
				// region or its name is missing.
				string regionId = _region != null && !string.IsNullOrEmpty(_region.Name) ? _region.Name.ToLower() : string.Empty;

				Name.Value = _localeService.GetRegionNameFormatted(regionId);
				int notificationValue = NotificationBadgeManager.Instance.GetNotificationValue<BuildingRegionNotificationBadgeNode>(_regionId, false);
				NotificationText.Value = InGameNotificationUtils.Format(notificationValue);
			}
		}

		public override void OnSelect()
		{
			base.OnSelect();

			// Only a different region is switched and tracked, so picking the current one again
			// raises nothing.
			if (_shopFacade.GetCurrentRegionId() != _regionId)
			{
				_shopFacade.SelectShopBuildingsRegion(_regionId);
				_shopFacade.TrackShopEvent("building_change_region");
			}
		}

		public void AnimatorChangeDataDone(Animator parent, AnimatorStateInfo anim, int layer)
		{
			SetupSelection(false);
		}
	}
}
