/*
 * Drives the building upgrade screen for one building. SetData stores the building id and the
 * state to return to. OnShow then looks the building up and fills the bindings in a fixed order:
 * icon, residents, ribbon and name first, then level texts and recipe rows, then the material
 * requirements. While the screen is shown, any inventory message that touches this building's
 * player item refreshes the same data. Once the building reaches its maximum level, the screen
 * navigates back to its origin state. UpgradeBuilding sends the upgrade request and immediately
 * raises reward preview messages built from the upgrade recipe's guaranteed items.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.Materials;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Helpers;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.BuildingUpgrade {
    public class BuildingUpgradeViewModel : InitializableViewModel {

        public PropertyBinding<bool> CanUpgrade;
        public PropertyBinding<string> BuildingNameAndNextLevel;
        public PropertyBinding<string> NextUpgradeDescription;
        public PropertyBinding<Material> RibbonMaterial;
        public PropertyBinding<bool> RibbonMaterialLoaded;
        public PropertyBinding<bool> AnimateUpdateData;
        public PropertyBinding<string> BuildingIconPath;
        public PropertyBinding<List<CharacterDataInfo>> ResidentsList;
        public PropertyBinding<List<BuildingUpgradeItemInfo>> UpgradeList;
        public PropertyBinding<List<MaterialRequirementItemInfo>> RequiredItemsForUpgrading;
        [SerializeField] private StaticViewModelsHelper _staticViewModelsHelper;

        /// <summary>
        /// Ten fixed slots reused across shows. SetLevelsDetails fills them and
        /// SetRequirementListForNextUpgrade reads the slot at the current level, so that read is
        /// valid only after the slots are filled.
        /// </summary>
        private BuildingUpgradeItemInfo[] _buildingUpgradeItemInfoList = new BuildingUpgradeItemInfo[_upgradeInfoAmount];

        private BuildingDataInfo _building;

        /// <summary>
        /// The localized text is used as a format string whose placeholder receives the next level
        /// number.
        /// </summary>
        [SerializeField] private string _currentLevelLocalizationKey = "ui_text_gacha_screen_level";
        private string _localizedBuildingName;
        private string _localizedLevelString;

        private string _playerItemId;
        private PlayerItemBuilding _playerItem;
        /// <summary>
        /// Filled with the game item name and the next level; for a name "X" at level 2 this yields
        /// "ui_X_upgrade_level3_message".
        /// </summary>
        [SerializeField] private string _upgradeDescriptionKeyFormat = "ui_{0}_upgrade_level{1}_message";
        [SerializeField] private string _buildingNameLocKeyAppend = "_name";
        private const int _upgradeInfoAmount = 10;

        private RewardDrop[] _rewards;
        private List<GIItemDropEntity> _itemDropEntities;
        /// <summary>
        /// Set only after the first fill in OnShow, so the initial population does not trigger
        /// AnimateUpdateData and only refreshes from inventory messages do. OnDisable clears it
        /// again.
        /// </summary>
        private bool _canAnimate;

        private InventoryFacade _inventoryFacade;
        private BuildingFacade _buildingFacade;
        private AssetFacade _assetFacade;
        private LocalizationService _localeService;
        private GameItemFacade _gameItemFacade;
        private string _buildingId;
        private string _uiStateOrigin;

        #region Base Implementation

        protected override void Initialize() {
            _buildingFacade = ServiceFactory.Instance.Resolve<BuildingFacade>();
            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            // Localized once here and reused on every show and refresh.
            _localizedLevelString = _localeService.Localize(_currentLevelLocalizationKey);
        }
        
        /// <summary>
        /// Context of any other type leaves the previous building id and origin state in place, and
        /// OnShow then uses those.
        /// </summary>
        public override void SetData(object data) {
            base.SetData(data);
            if (data is BuildUpgradeContext buildUpgradeContext) {
                _buildingId = buildUpgradeContext.BuildingId;
                _uiStateOrigin = buildUpgradeContext.UIStateOrigin;
            }
        }
        
        public override void OnShow() {
            base.OnShow();
            // Uses the id stored by SetData, so SetData has to run before the screen is shown.
            _building = _buildingFacade.GetBuildingByGameItemId(_buildingId);
            // Must precede SetupViewModelData because SetLevelsDetails builds its title from
            // _localizedBuildingName, which is set here.
            SetPerBuildingData();
            SetupViewModelData();
            // Upgrading is offered only when the building allows it and no upgrade of this player
            // item is already in progress.
            CanUpgrade.Value = _building.CanUpgradeThisBuilding && !_inventoryFacade.IsBuildingBeingUpgraded(_building.PlayerItem.PlayerItemId);
            _canAnimate = true;
            SetRequirementListForNextUpgrade();
            // Subscribed after the initial fill and removed in OnHide, so each show adds exactly
            // one listener.
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            MessageRouter.RaiseMessage(new RegionSelectedMessage {RegionId = _building.Region.Id});
        }

        public override void OnHide() {
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            base.OnHide();
            _staticViewModelsHelper.OnHide();
        }

        #endregion

        /// <summary>
        /// _playerItemId stays null until SetupViewModelData has found a player item, and until
        /// then every inventory message is ignored.
        /// </summary>
        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj) {
            if (_playerItemId != null && obj.Items.Any(e =>
                    e.PlayerItemId == _playerItemId)) {
                // Raised before the refresh, so listeners react before the bindings show the new
                // level.
                MessageRouter.RaiseMessage(new BuildingUpgradeLevelUpReadyMessage());
                SetupViewModelData();
                SetRequirementListForNextUpgrade();
                // Recomputed here because UpgradeBuilding sets CanUpgrade to false and only this
                // refresh turns it back on.
                CanUpgrade.Value = _building.CanUpgradeThisBuilding && !_inventoryFacade.IsBuildingBeingUpgraded(_building.PlayerItem.PlayerItemId);
            }
        }

        private void SetupViewModelData() {
            if (_building == null) {
                return;
            }

            _playerItem = _building.PlayerItem;
            if (_playerItem == null) {
                return;
            }

            _playerItemId = _playerItem.PlayerItemId;

            // At maximum level there is nothing more to show, so the screen hands control back to
            // the state it came from, passing arguments that depend on which state that is.
            if (_building.MaximumLevel(_playerItemId)) {
                switch (_uiStateOrigin) {
                    case UIManagerStates.CHARACTER_MISSIONS:
                        UIManager.Instance.ChangeState(_uiStateOrigin, false, _buildingId);
                        break;
                    
                    case UIManagerStates.BUILDING_SELECTED:
                        UIManager.Instance.ChangeState(_uiStateOrigin, false, true);
                        break;
                    
                    default:
                        if (!string.IsNullOrEmpty(_uiStateOrigin)) {
                            UIManager.Instance.ChangeState(_uiStateOrigin);
                        } else {
                            // With no recorded origin, the city builder is used as the fallback
                            // destination.
                            UIManager.Instance.ChangeState(UIManagerStates.CITY_BUILDER);
                        }
                        break;
                }
            } else {
                if (_canAnimate) {
                    AnimateUpdateData.Value = true;
                }

                SetLevelsDetails();
            }
        }

        private void SetPerBuildingData() {
            BuildingIconPath.Value = _assetFacade.GetBuildingIconPath(_building.GameItem.Name);

            var collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
            // The cast requires the building's game item to be a GIHouseBuilding, otherwise it
            // throws InvalidCastException. Its owner ids select which characters are listed as
            // residents.
            ResidentsList.Value = collectionFacade.GetCollectableCharactersByGameItemId(((GIHouseBuilding) _building.GameItem).OwnerIds);

            // Stays false until SetRibbonColor runs, because the ribbon material arrives through
            // an asynchronous callback.
            RibbonMaterialLoaded.Value = false;
            _assetFacade.GetRibbonMaterial(_building.Region.Name, SetRibbonColor);
            _localizedBuildingName = _localeService.Localize(_building.GameItem.Name + _buildingNameLocKeyAppend);
        }

        /// <summary>
        /// Callback for GetRibbonMaterial. It expects the loaded asset to be a RibbonMaterialHolder
        /// and flags the material as loaded after assigning it.
        /// </summary>
        private void SetRibbonColor(IAssetHandle assetHandle) {
            var ribbonMaterialHolder = assetHandle.Asset as RibbonMaterialHolder;
            RibbonMaterial.Value = ribbonMaterialHolder.RibbonMaterial;

            RibbonMaterialLoaded.Value = true;
        }

        private void SetRequirementListForNextUpgrade() {
            // At maximum level there is no next recipe, and the lookup below could index past the
            // filled rows.
            if (_building.MaximumLevel(_playerItemId)) {
                return;
            }

            // The slot index is the player item's current level, so level 2 reads the ingredients
            // of slot 2, the row that SetLevelsDetails stored for that position.
            List<Core.PepePlatform.Services.GameItem.Model.Recipes.RecipeIngredient> recipeItemList =
                _buildingUpgradeItemInfoList[_playerItem.Level].Recipe.Ingredients;
            List<MaterialRequirementItemInfo> materialRequirementInfo =
                new List<MaterialRequirementItemInfo>();
            for (var index = 0; index < recipeItemList.Count; index++) {
                // Each ingredient becomes one requirement row carrying its item id and required
                // amount, together with the inventory and game item facades.
                var dataInfo = new MaterialDataInfo(recipeItemList[index].ItemId, recipeItemList[index].Amount, _inventoryFacade, _gameItemFacade);
                materialRequirementInfo.Add(new MaterialRequirementItemInfo(dataInfo));
            }

            RequiredItemsForUpgrading.Value = materialRequirementInfo;
        }

        private void SetLevelsDetails() {
            // For a name "Bakery", a level text "Level {0}" and level 2, this produces "Bakery -
            // Level 3".
            BuildingNameAndNextLevel.Value = _localizedBuildingName + " - " + string.Format(_localizedLevelString, _playerItem.Level + 1);
            string locKey = string.Format(_upgradeDescriptionKeyFormat, _building.GameItem.Name,
                _playerItem.Level + 1);
            NextUpgradeDescription.Value = _localeService.Localize(locKey);

            List<GIRecipe> buildingProgressionRecipes = _building.GetBuildingProgressionRecipes();
            for (var i = 0; i < buildingProgressionRecipes.Count; i++) {
                // Entries are created lazily and then overwritten in place; only the entries of
                // the current recipe count are shown, and the rows beyond it are hidden.
                if (_buildingUpgradeItemInfoList[i] == null) {
                    _buildingUpgradeItemInfoList[i] = new BuildingUpgradeItemInfo();
                }

                _buildingUpgradeItemInfoList[i].Index = i;
                _buildingUpgradeItemInfoList[i].CurrentLevel = _playerItem.Level;
                _buildingUpgradeItemInfoList[i].Recipe = buildingProgressionRecipes[i];
                _buildingUpgradeItemInfoList[i].BuildingData = _building;
            }

            // Only the filled prefix is handed over, so stale slots from a building with more
            // recipes are not shown.
            _staticViewModelsHelper.SetData(_buildingUpgradeItemInfoList.Take(buildingProgressionRecipes.Count).ToList(), true);
        }

        /// <summary>
        /// CanUpgrade is cleared first so the button cannot send a second request before the
        /// inventory message recomputes it.
        /// </summary>
        public void UpgradeBuilding() {
            CanUpgrade.Value = false;
            ServiceFactory.Instance.Resolve<InventoryFacade>().UpgradeBuilding(_building.PlayerItem.PlayerItemId);
            // Feedback is raised right after the request is sent, without waiting for the
            // inventory update.
            OnBuildingUpgradeFeedback();
        }

        private void OnBuildingUpgradeFeedback() {
            if (_building == null) {
                return;
            }

            // The rewards come from the guaranteed items of the recipe the building reports for
            // this player item.
            _rewards = _building.UpgradeRecipe(_building.PlayerItem.PlayerItemId).RewardReference.GuaranteedItems;
            // The list is allocated once with room for the rewards and cleared on later upgrades.
            if (_itemDropEntities == null) {
                _itemDropEntities = new List<GIItemDropEntity>(_rewards.Length);
            } else {
                _itemDropEntities.Clear();
            }

            for (var i = 0; i < _rewards.Length; i++) {
                GIBaseItem gameItemById = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_rewards[i].ItemId);
                MessageRouter.RaiseMessage(new HUDInfoPreviewMessage(gameItemById));
                // Each reward's Max is used as the dropped amount.
                _itemDropEntities.Add(new GIItemDropEntity(_rewards[i].ItemId, _rewards[i].Max, _rewards[i].IsSpecial));
            }

            // The rewards are wrapped in an already claimed goal info so the reward drop message
            // can carry its achievement id along with the rewards.
            var questAchievementInfo = new DailyGoalOrQuestInfo(EGoalQuestType.Unknown) {
                Rewards = _itemDropEntities,
                State = EGoalQuestState.Claimed
            };
            MessageRouter.RaiseMessage(new RewardDropMessage(questAchievementInfo.AchievementId, questAchievementInfo.Rewards));
        }

        /// <summary>
        /// Unity callback; it ensures the first fill on the next show does not animate.
        /// </summary>
        private void OnDisable() {
            _canAnimate = false;
        }
    }
}
