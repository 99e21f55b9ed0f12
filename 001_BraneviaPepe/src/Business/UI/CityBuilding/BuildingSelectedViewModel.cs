/*
 * Popup content for the building selected in the city. OnShow resolves its services on the first
 * show, clears the change animation and calls UpdateData. UpdateData reads CityFacade's building
 * data, requests the region's ribbon material asynchronously, and takes the locked path (resident
 * characters and restoration cost) or the unlocked path (level and upgrade text) depending on
 * whether a PlayerItem exists. Both paths subscribe once to InventoryItemsMessage, and OnHide
 * unsubscribes. Restore either redirects to the gold store or raises RestoreHouseMessage and
 * disables the button. A matching inventory update re-enables the button and starts the change
 * animation, whose end callback unlocks the UI and refreshes the data.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using UnityEngine.Assertions;
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class BuildingSelectedViewModel : ViewModel
	{
		private CityFacade _cityFacade;
		private LocalizationService _localeService;
		private AssetFacade _assetFacade;

		[SerializeField] private string _levelFormatLocKey = "ui_text_gacha_screen_level";
		[SerializeField] private string _upgradeFormatLocKey = "ui_house_pop_up_upgrade_message";
		[SerializeField] private string _houseNameFormat = "{0}_name";
		[SerializeField] private string _lockedDescriptionLocKey = "ui_house_pop_up_locked_description";
		[SerializeField] private string _maxUpgradeLocKey = "ui_house_pop_up_max_upgrade2";
		/// <summary>
		/// True while OnInventoryItemsMessageReceived is registered. It stops the two setup paths
		/// from adding the listener twice and lets OnHide remove it only when it was added.
		/// </summary>
		private bool _hasMsgListener;

		public PropertyBinding<string> Name;
		public PropertyBinding<string> LevelString;
		public PropertyBinding<string> DescriptionText;
		public PropertyBinding<bool> IsHouseMaxLevel;
		public PropertyBinding<bool> IsHouseRestored;
		public PropertyBinding<bool> HasAnyInhabitant;
		public PropertyBinding<bool> RestoreButtonInteractable;
		public PropertyBinding<bool> PlayChangeDataAnimation;
		public PropertyBinding<bool> RibbonMaterialLoaded;
		public PropertyBinding<Material> RibbonMaterial;
		public PropertyBinding<string> RestorationCost;
		public PropertyBinding<System.Collections.Generic.IEnumerable<CharacterDataInfo>> ResidentCharacters;

		public override void OnShow()
		{
			// A null _cityFacade marks the first show; all three services are resolved together
			// then and reused afterward.
			if (_cityFacade == null)
			{
				_cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
				_localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
				_assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
			}
			// Cleared on every show; only an inventory update after a restore sets it to true.
			PlayChangeDataAnimation.Value = false;
			base.OnShow();
			UpdateData();
		}

		public override void SetData(object msg)
		{
			// A bool payload sets the restore button's state directly; any other payload,
			// including null, makes it interactable.
			RestoreButtonInteractable.Value = msg is bool value ? value : true;
		}

		public override void OnHide()
		{
			if (_hasMsgListener)
			{
				MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
				_hasMsgListener = false;
			}
			base.OnHide();
		}

		private void UpdateData()
		{
			var houseData = _cityFacade.GetBuildingData();
			if (houseData != null)
			{
				// Stays false until the asset callback SetRibbonColor assigns the material and
				// sets it back to true.
				RibbonMaterialLoaded.Value = false;
				_assetFacade.GetRibbonMaterial(houseData.Region.Name, SetRibbonColor);
				// A building counts as restored when it has a PlayerItem.
				IsHouseRestored.Value = houseData.PlayerItem != null;
				if (IsHouseRestored.Value)
					SetupUnlockedHouse(houseData);
				else
					SetupLockedHouse(houseData);
			}
		}

		private void SetRibbonColor(IAssetHandle assetHandle)
		{
			var ribbonsColorContainer = assetHandle.Asset as RibbonMaterialHolder;
			RibbonMaterial.Value = ribbonsColorContainer.RibbonMaterial;
			RibbonMaterialLoaded.Value = true;
		}

		public void OpenUpgradeScreen()
		{
			var building = _cityFacade.GetBuildingData();
			if (building == null)
			{
				Debug.LogError("Trying to get a not selected BuildingDataInfo from CityFacade".FormatWithMethodCalls());
				return;
			}
			// The building id and this state's name are passed to BUILDING_UPGRADE as its context.
			var context = new BuildUpgradeContext() { BuildingId = building.GameItem.Id, UIStateOrigin = "BUILDING_SELECTED" };
			UIManager.Instance.ChangeState("BUILDING_UPGRADE", context);
		}

		public void Restore()
		{
			var houseData = _cityFacade.GetBuildingData();
			if (houseData == null)
			{
				Debug.LogError("HouseData from CityFacade returned null");
				return;
			}
			// With a cost of 500 and 300 gold, this opens the gold store and leaves the button
			// enabled; equal amounts go ahead with the restore.
			if (houseData.PurchaseCost > houseData.Gold)
			{
				StoreLinkFacade storeLink = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
				storeLink.LinkToStore(EStoreElement.Gold);
				return;
			}
			// Stays disabled until an inventory message containing the selected item re-enables
			// it.
			RestoreButtonInteractable.Value = false;
			MessageRouter.RaiseMessage(new Pepe.Business.Gameplay.CityBuilding.Events.RestoreHouseMessage()
			{
				GameItemID = houseData.GameItem.Id
			});
		}

		private void SetupLockedHouse(BuildingDataInfo house)
		{
			Name.Value = _localeService.Localize(string.Format(_houseNameFormat, house.GameItem.Name));
			var collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
			// Residents come from the house's OwnerIds, and the cast requires the game item to be
			// a GIHouseBuilding. HasAnyInhabitant is true when at least one resident is unlocked.
			var characters = collectionFacade.GetCollectableCharactersByGameItemId(((GIHouseBuilding)house.GameItem).OwnerIds);
			ResidentCharacters.Value = characters;
			HasAnyInhabitant.Value = characters.Exists(r => r.Unlocked);

			RestorationCost.Value = StringUtils.ToUnitPresentation(house.PurchaseCost.ToString());

			DescriptionText.Value = _localeService.Localize(_lockedDescriptionLocKey);

			if (!_hasMsgListener)
			{
				MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
				_hasMsgListener = true;
			}
		}

		private void SetupUnlockedHouse(BuildingDataInfo house)
		{
			var name = _localeService.Localize(string.Format(_houseNameFormat, house.GameItem.Name));
			Name.Value = name;
			var collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
			ResidentCharacters.Value = collectionFacade.GetCollectableCharactersByGameItemId(((GIHouseBuilding)house.GameItem).OwnerIds);
			var playerItemId = house.PlayerItem.PlayerItemId;
			// At maximum level, the description below uses the fixed max-upgrade text; otherwise
			// the localized upgrade text is formatted with the house name.
			IsHouseMaxLevel.Value = house.MaximumLevel(playerItemId);
			var levelKey = _localeService.Localize(_levelFormatLocKey);
			// The localized level text is used as a format string, with the player's level as {0}.
			LevelString.Value = string.Format(levelKey, house.PlayerItem.Level);
			var upgradeMsg = _localeService.Localize(_upgradeFormatLocKey);
			DescriptionText.Value = house.MaximumLevel(playerItemId) ? _localeService.Localize(_maxUpgradeLocKey) : string.Format(upgradeMsg, name);
			if (!_hasMsgListener)
			{
				MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
				_hasMsgListener = true;
			}
		}

		private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
		{
			CityItemData selectedItem = _cityFacade.GetSelectedItem();
			// Reacts only while the button is disabled and the inventory update holds an item
			// whose id matches the selected item's game item id. The animation that then plays
			// ends in AnimatorChangeDataDone.
			if (obj.Items.Exists((PlayerItem i) => i.ItemId == selectedItem.GameItem.Id) && !RestoreButtonInteractable.Value)
			{
				RestoreButtonInteractable.Value = true;

				// wait for the restoration process
				PlayChangeDataAnimation.Value = true;
			}
		}

		/// <summary>
		/// Called when the change animation finishes; it unlocks the UI and reruns UpdateData to
		/// rebuild every binding from current data.
		/// </summary>
		public void AnimatorChangeDataDone()
		{
			UIManagerUtils.UnlockUI();
			UpdateData();
		}
	}
}
