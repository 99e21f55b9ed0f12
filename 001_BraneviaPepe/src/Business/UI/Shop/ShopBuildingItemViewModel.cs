/*
 * Presents one building entry in the shop: its name, icon, level, owners, material requirements,
 * gold cost and which of the build, find or upgrade buttons to show. SetData supplies a
 * BuildingDataInfo, and OnShow resolves the services once, localizes the button texts and fills
 * the bindings through ShowPurchaseInfo. While the view is shown, inventory messages about this
 * building, any material or any currency rerun ShowPurchaseInfo so the bindings follow the
 * player's stock, and OnHide removes that listener. Buy reads the HasEnoughGold binding set by
 * ShowPurchaseInfo, so it depends on OnShow having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.Materials;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Shop
{
	public class ShopBuildingItemViewModel : ViewModel
	{
		private BuildingDataInfo _buildingData;
		private LocalizationService _localization;
		private AssetFacade _asset;
		private InventoryFacade _inventory;
		private ShopFacade _shopFacade;

		public PropertyBinding<string> GameItemName;
		public PropertyBinding<string> Name;

		public PropertyBinding<bool> ShowPrice;
		public PropertyBinding<bool> HasEnoughGold;
		public PropertyBinding<int> Cost;

		public PropertyBinding<string> BuildButtonText;
		public PropertyBinding<string> FindButtonText;
		public PropertyBinding<string> UpgradeButtonText;

		public PropertyBinding<int> LevelText;
		public PropertyBinding<string> MissingResidentText;

		public PropertyBinding<string> BuildingMaxLvlText;
		public PropertyBinding<string> BuildingMaxLvlDescText;

		public PropertyBinding<bool> ShowRequirements;
		public PropertyBinding<bool> ShowBuildButton;
		public PropertyBinding<bool> ShowFindButton;
		public PropertyBinding<bool> ShowUpgradeButton;
		public PropertyBinding<bool> ShowMissingResidentText;
		public PropertyBinding<bool> ShowBuildingMaxLvlText;

		public PropertyBinding<IEnumerable<CharacterDataInfo>> ResidentList;

		public PropertyBinding<IEnumerable<MaterialRequirementItemInfo>> MaterialList;

		public PropertyBinding<string> BuildingIconPath;

		public PropertyBinding<IEnumerable<string>> Notification;

		public bool NeedMoreGold()
		{
			// True only when the building can be purchased and its cost exceeds the player's gold;
			// e.g. cost 500 with 300 gold gives true, while an unavailable purchase gives false
			// whatever the cost.
			return _buildingData.IsPurchaseAvailable && _buildingData.PurchaseCost > _buildingData.Gold;
		}
		
		public bool NeedMoreMaterial()
		{
			// When purchase is unavailable nothing counts as missing, even if the required
			// materials are short.
			if (!_buildingData.IsPurchaseAvailable)
			{
				return false;
			}
				
			return _buildingData.RequiredMaterials.Any(material => material.UserQuantity < material.RequiredQuantity);
		}
		
		private bool NeedMoreMaterialNotGoldToUpgrade()
		{
			// Looks at the upgrade recipe of the owned building instead of the purchase list; with
			// no player item or no recipe it returns false.
			if (_buildingData.PlayerItem != null)
			{
				GIRecipeUpgradeBuilding recipe = _buildingData.UpgradeRecipe(_buildingData.PlayerItem.PlayerItemId);
				if (recipe != null)
				{
					// The gold entry is skipped, so a lack of gold alone never counts as missing
					// material.
					return _buildingData.UpgradeRequiredMaterials(recipe.Id).Any(material => material.UserQuantity < material.RequiredQuantity && material.MaterialId != _inventory.Currency.GoldId);
				}
			}
			return false;
		}

		public void Buy()
		{
			_shopFacade.TrackShopEvent("click_buy");
			
			// Clears the badge before acting on the click.
			Notification.Value = null;
			// A player item whose ClientData is null or empty starts editing; any other case,
			// including no player item, raises RestoreHouseMessage for the game item.
			PlayerItemBuilding playerItem = _buildingData.PlayerItem != null && string.IsNullOrEmpty(_buildingData.PlayerItem.ClientData) ? _buildingData.PlayerItem : null;

			// The HasEnoughGold check matters for upgrades, where it comes from the recipe's gold
			// entry: an upgrade needing 800 gold with 600 gold opens the gold store even when
			// PurchaseCost is 0.
			if (_buildingData.PurchaseCost > _buildingData.Gold || !HasEnoughGold.Value)
			{
				_shopFacade.TrackShopEvent("not_enough_resources");
				ServiceFactory.Instance.Resolve<StoreLinkFacade>().LinkToStore(EStoreElement.Gold);
			}
			else if (playerItem == null)
			{
				MessageRouter.RaiseMessage(new RestoreHouseMessage { GameItemID = _buildingData.GameItem.Id });
			}
			else
			{
				MessageRouter.RaiseMessage(new EventEdit_StartEdit { ItemId = playerItem.ItemId });
			}
		}

		public override void OnShow()
		{
			// Services must be resolved before UpdateUIText and ShowPurchaseInfo use them.
			Initialize();

			base.OnShow();

			MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);

			UpdateUIText();
			ShowPurchaseInfo();
		}

		/// <summary>
		/// Guards Initialize so the services are resolved once per instance, although OnShow can
		/// run many times.
		/// </summary>
		private bool _initialized;
		private void Initialize()
		{
			if (!_initialized)
			{
				_initialized = true;
				_localization = ServiceFactory.Instance.Resolve<LocalizationService>();
				_asset = ServiceFactory.Instance.Resolve<AssetFacade>();
				_inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
				_shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();
			}
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);

			base.OnHide();
		}

		public override void SetData(object data)
		{
			// Any other type leaves _buildingData null, and ShowPurchaseInfo then leaves the
			// bindings as they were.
			_buildingData = data as BuildingDataInfo;
		}

		private void UpdateUIText()
		{
			BuildButtonText.Value = _localization.Localize("shop_build_button");
			FindButtonText.Value = _localization.Localize("shop_find_button");
			UpgradeButtonText.Value = _localization.Localize("shop_upgrade_button");
			MissingResidentText.Value = _localization.Localize("shop_missing_resident");
			BuildingMaxLvlText.Value = _localization.Localize("shop_building_max_lvl");
			BuildingMaxLvlDescText.Value = _localization.Localize("shop_building_max_lvl_desc");
		}

		public void GoldClick()
		{
			ServiceFactory.Instance.Resolve<StoreLinkFacade>().LinkToStore(EStoreElement.Gold);
		}

		private void ShowPurchaseInfo()
		{
			if (_buildingData != null)
			{
				PlayerItemBuilding playerItem = _buildingData.PlayerItem;


				// An empty owner list hides the requirements and shows the missing-resident text,
				// unless the building is at maximum level.
				var owners = new List<CharacterDataInfo>(_buildingData.GetAvailableOwners());
				var hasOwners = owners.Any();

				bool isLevelMax = false;
				// A building with no player item shows level 1 and is never treated as being at
				// maximum level.
				int currentLevel = 1;

				if (playerItem != null)
				{
					isLevelMax = _buildingData.MaximumLevel(playerItem.PlayerItemId);
					currentLevel = playerItem.Level;
				}

				GameItemName.Value = _buildingData.GameItem.Name;
				Name.Value = _localization.Localize(_buildingData.GameItem.Name + "_name");
				BuildingIconPath.Value = _asset.GetBuildingIconPath(_buildingData.GameItem.Name);
				LevelText.Value = currentLevel;

				// These three flags exclude one another: maximum level shows only the max-level
				// text; otherwise owners decide between requirements and the missing-resident
				// text.
				ShowRequirements.Value             = hasOwners && !isLevelMax;
				ShowMissingResidentText.Value      = !hasOwners && !isLevelMax;
				ShowBuildingMaxLvlText.Value       = isLevelMax;
				// Default gold check from the purchase cost; the upgrade branch below may
				// overwrite it from the recipe's gold entry.
				HasEnoughGold.Value                = _buildingData.PurchaseCost <= _buildingData.Gold;

				var requirements = new List<MaterialRequirementItemInfo>();
				// Purchase case: list every required material and show the purchase cost, with
				// ShowPrice hiding a cost of 0.
				if (_buildingData.IsPurchaseAvailable)
				{
					for (int i = 0; i < _buildingData.RequiredMaterials.Count; i++)
					{
						requirements.Add(new MaterialRequirementItemInfo(_buildingData.RequiredMaterials[i]));
					}
                    
					Cost.Value             = _buildingData.PurchaseCost;
					ShowPrice.Value        = Cost.Value > 0;

				}
				else if (playerItem != null)
				{
					// Upgrade case: the recipe's gold entry becomes Cost and HasEnoughGold and
					// every other material is listed. E.g. 3 wood and 200 gold with 150 gold lists
					// wood, sets Cost to 200 and HasEnoughGold to false. Without a recipe, Cost
					// and ShowPrice keep their earlier values.
					GIRecipeUpgradeBuilding recipe = _buildingData.UpgradeRecipe(playerItem.PlayerItemId);
					
					if (recipe != null)
					{
						List<MaterialDataInfo> upgradeMaterials = _buildingData.UpgradeRequiredMaterials(recipe.Id);
						for (int i = 0; i < upgradeMaterials.Count; i++)
						{
							MaterialDataInfo material = upgradeMaterials[i];
							if (material.MaterialId != _inventory.Currency.GoldId)
							{
								requirements.Add(new MaterialRequirementItemInfo(material));
							}
							else
							{
								HasEnoughGold.Value = material.RequiredQuantity <= _buildingData.Gold;
								Cost.Value = material.RequiredQuantity;
								ShowPrice.Value = Cost.Value > 0;
							}
						}
					}
				}
				
				MaterialList.Value     = requirements;

				ResidentList.Value = _buildingData.GetOwners();

				if (playerItem != null)
				{
					// Owned building: Find shows when a non-gold upgrade material is short,
					// Upgrade shows otherwise unless at maximum level, and Build stays hidden.
					ShowFindButton.Value     = NeedMoreMaterialNotGoldToUpgrade();
					ShowUpgradeButton.Value = !ShowFindButton.Value && !(_buildingData.MaximumLevel(playerItem.PlayerItemId));
					ShowBuildButton.Value    = false;
				}
				else
				{
					// Unowned building: Find and Build are complementary, and Build needs every
					// purchase material plus at least one available owner.
					ShowFindButton.Value    = NeedMoreMaterial() || !hasOwners;
					ShowBuildButton.Value   = !NeedMoreMaterial() && hasOwners;
					ShowUpgradeButton.Value = false;
				}

				int value = NotificationBadgeManager.Instance.GetNotificationValue<BuildingNotificationBadgeNode>(_buildingData.GameItem.Id, false);
				Notification.Value = InGameNotificationUtils.FormatSingle(value);
			}
		}

		private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
		{
			// Refreshes when the message touches this building's game item or any material or
			// currency item, since those change costs and requirements.
			if (_buildingData != null && _buildingData.GameItem != null && (obj.Items.Any(item => _buildingData.GameItem.Id == item.ItemId) || obj.Items.Any(item => item.Type == EPlayerItemType.Material || item.Type == EPlayerItemType.Currency)))
			{
				ShowPurchaseInfo();
			}
		}
	}
}
