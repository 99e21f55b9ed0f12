/*
 * Shows one building's icon, name, level, description and cost, choosing a restore, upgrade or
 * maximum-level presentation from whether the player owns the building and whether it is at its
 * top level. SetData only records the building id and marks that data has arrived. OnShow resolves
 * the services, looks up the building info and fills the display. While shown, inventory messages
 * that mention the city's selected item refresh it. Upgrade opens the upgrade screen, and Restore
 * either links to the gold store or raises a restore message.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Character
{
    public class BuildingViewModel : ViewModel
    {
        /// <summary>
        /// Derived by GetBuildingState from ownership and level.
        /// </summary>
        public enum EBuildingState
        {
            Restorable,
            Upgradable,
            MaximumLevel
        }

        public PropertyBinding<string> IconPath;
        public PropertyBinding<string> Name;
        public PropertyBinding<string> Level;
        public PropertyBinding<string> Description;
        public PropertyBinding<string> Cost;
        public PropertyBinding<bool> IsAtMaxLevel;
        public PropertyBinding<bool> IsHouseRestored;
        public PropertyBinding<EBuildingState> BuildingState;
        
        private BuildingDataInfo _buildingDataInfo;
        private BuildingFacade _buildingFacade;
        private AssetFacade _assetFacade;
        private LocalizationService _locale;
        private StoreLinkFacade _storeLink;
        private CityFacade _cityFacade;
        /// <summary>
        /// Set true by SetData and not cleared here, so once any data has arrived every OnShow
        /// re-resolves the services and refreshes.
        /// </summary>
        private bool _hasChanged;
        private string _buildingId;
        
        /// <summary>
        /// Formatted with the game item name and then localized; an item named Forge gives the key
        /// Forge_name.
        /// </summary>
        [SerializeField, Header("Localization Keys")] private string _houseNameFormatLocKey = "{0}_name";
        [SerializeField] private string _levelFormatLocKey = "ui_text_gacha_screen_level";
        [SerializeField] private string _restoreDescLocKey = "ui_house_pop_up_locked_description";
        [SerializeField] private string _upgradeFormatDescLocKey = "ui_house_pop_up_upgrade_message";
        [SerializeField] private string _maximumLevelDescLocKey = "ui_house_pop_up_max_upgrade2";
        
        public override void OnShow()
        {
            base.OnShow();

            // Before any SetData the services and building info are still unset, so returning here
            // keeps UpdateData from running on them.
            if (!_hasChanged)
            {
                return;
            }

            _buildingFacade = ServiceFactory.Instance.Resolve<BuildingFacade>();
            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _storeLink = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
            _cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
            _buildingDataInfo = _buildingFacade.GetBuildingByGameItemId(_buildingId);
            
            // Added only on this refresh path, while OnHide removes it on every hide.
            MessageRouter.AddListener<Branevia.Pepe.Core.PepePlatform.Events.InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            UpdateData();
        }

        public override void OnHide()
        {
            base.OnHide();
            MessageRouter.RemoveListener<Branevia.Pepe.Core.PepePlatform.Events.InventoryItemsMessage>(OnInventoryItemsMessageReceived);
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            _buildingId = data as string;
            _hasChanged = true;
        }

        /// <summary>
        /// Name and icon are always set, but each case fills a different subset: Restorable sets
        /// the cost and no level, the other two set a level and no cost, so bindings a case skips
        /// keep their earlier values.
        /// </summary>
        protected void UpdateData()
        {
            string houseName = _locale.Localize(string.Format(_houseNameFormatLocKey, _buildingDataInfo.GameItem.Name));
            IconPath.Value = _assetFacade.GetBuildingIconPath(_buildingDataInfo.GameItem.Name);
            Name.Value = houseName;
            BuildingState.Value = GetBuildingState();
            string levelTextFormat;
            switch (BuildingState.Value)
            {
                case EBuildingState.Restorable:
                    Description.Value = _locale.Localize(_restoreDescLocKey);
                    Cost.Value = _buildingDataInfo.PurchaseCost.ToString().ToUnitPresentation(4);
                    IsHouseRestored.Value = false;
                    IsAtMaxLevel.Value = false;
                    break;
                case EBuildingState.Upgradable:
                    levelTextFormat = _locale.Localize(_levelFormatLocKey);
                    // The localized level format takes the player item level; a format "Lv {0}"
                    // with level 3 gives "Lv 3".
                    Level.Value = string.Format(levelTextFormat, _buildingDataInfo.PlayerItem.Level);
                    levelTextFormat = _locale.Localize(_upgradeFormatDescLocKey);
                    // The upgrade description format takes the already localized house name as its
                    // argument.
                    Description.Value = string.Format(levelTextFormat, houseName);
                    IsHouseRestored.Value = true;
                    IsAtMaxLevel.Value = false;
                    break;
                case EBuildingState.MaximumLevel:
                    IsHouseRestored.Value = true;
                    levelTextFormat = _locale.Localize(_levelFormatLocKey);
                    Level.Value = string.Format(levelTextFormat, _buildingDataInfo.PlayerItem.Level);
                    Description.Value = _locale.Localize(_maximumLevelDescLocKey);
                    IsAtMaxLevel.Value = true;
                    break;
            }
        }

        /// <summary>
        /// No player item means not owned, so Restorable. If owned, MaximumLevel applies when the
        /// facade reports the top level, and Upgradable otherwise.
        /// </summary>
        private EBuildingState GetBuildingState()
        {
            if (_buildingDataInfo.PlayerItem != null)
            {
                if (_buildingDataInfo.MaximumLevel(_buildingDataInfo.PlayerItem.PlayerItemId))
                    return EBuildingState.MaximumLevel;
                
                return EBuildingState.Upgradable;
            }

            return EBuildingState.Restorable;
        }

        private void OnInventoryItemsMessageReceived(Branevia.Pepe.Core.PepePlatform.Events.InventoryItemsMessage obj)
        {
            // Checks against the city's currently selected item, not against _buildingId.
            CityItemData selectedItem = _cityFacade.GetSelectedItem();
            // A null item list counts as no change.
            bool hasChanged = obj.Items != null && obj.Items.Exists(i => i.ItemId == selectedItem.GameItem.Id);
            if (hasChanged)
            {
                UpdateData();
            }
        }

        public void Upgrade()
        {
            var upgradeContext = new BuildUpgradeContext
            {
                BuildingId = _buildingId,
                UIStateOrigin = "CHARACTER_MISSIONS"
            };
            // The origin tells the upgrade screen it was opened from the character missions state.
            Branevia.UI.Base.UIManager.Instance.ChangeState("BUILDING_UPGRADE", upgradeContext);
        }

        public void Restore()
        {
            // A strict greater-than, so gold equal to the cost restores: a cost of 500 with 499
            // gold links to the gold store.
            if (_buildingDataInfo.PurchaseCost > _buildingDataInfo.Gold)
            {
                _storeLink.LinkToStore(EStoreElement.Gold);
            }
            else
            {
                var msg = new RestoreHouseMessage
                {
                    GameItemID = _buildingDataInfo.GameItem.Id,
                    RestoringFromTaskManager = true
                };
                MessageRouter.RaiseMessage(msg);
            }
        }
    }
}
