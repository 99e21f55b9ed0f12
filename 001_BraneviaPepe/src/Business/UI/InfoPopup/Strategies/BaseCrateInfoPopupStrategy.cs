/*
 * Shared setup for the crate popups: header, body text, icon image and reward info. The icon loads
 * asynchronously into OnCrateLoaded, and the class keeps the loaded instance handle. That handle
 * is freed when a new icon replaces it or when the popup hides. Reward info is requested here and
 * delivered straight to the view model's handler.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies {
    public abstract class BaseCrateInfoPopupStrategy : InfoPopupStrategy {
        /// <summary>
        /// At most one loaded icon instance is held at a time.
        /// </summary>
        private IAssetHandle _crateInstanceHandle;

        protected BaseCrateInfoPopupStrategy(LargeInfoPopupViewModel viewModel) : base(viewModel) { }
        
        /// <summary>
        /// Subclasses that override OnHide call this so the icon instance is released.
        /// </summary>
        public override void OnHide() {
            if (_crateInstanceHandle != null) {
                var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                assetFacade.FreeInstance(_crateInstanceHandle.Asset);   
                _crateInstanceHandle = null;
            }
        }

        private void OnCrateLoaded(IAssetHandle obj) {
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            
            // Frees the previous instance before replacing it, so running SetupHeaderAndBody more
            // than once does not keep old instances alive.
            if (_crateInstanceHandle != null) {
                assetFacade.FreeInstance(_crateInstanceHandle.Asset);
            }

            _crateInstanceHandle = obj;
            
            Sprite sprite = assetFacade.GetSpriteFromAssetHandle(obj);
            _viewModel.BodyImage.Value = assetFacade.SafeLoadCrateSprite(sprite);
        }

        /// <summary>
        /// Returns before the icon and reward info arrive; both are applied later through
        /// callbacks.
        /// </summary>
        protected void SetupHeaderAndBody(CrateDataInfo crateDataInfo) {
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

            // Auto expansion is turned on here, whereas the alliance popup turns it off.
            _viewModel.EnableAutoPopupExpansion = true;

            // The crate name is used as a localization key and shown upper-cased.
            _viewModel.HeaderText.Value = localizationService.Localize(crateDataInfo.Name).ToUpper();
            _viewModel.SetBodyText(crateDataInfo.GameItem, localizationService, assetFacade);
            
            _viewModel.HasBodyImage.Value = true;
            _viewModel.IsSpriteBodyImage.Value = true;
            _viewModel.BodyImageType.Value = EInfoPopupImageType.Sprite;
            assetFacade.GetAssetFromAssetMapByType(crateDataInfo.GameItem.Name, crateDataInfo.GameItem.AssetsMap, OnCrateLoaded, EAssetType.Icon);
            _viewModel.PrimaryButtonInteractable.Value = true;

            _viewModel.Layout.Value = EInfoPopupLayout.Simple;

            var infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            infoButtonFacade.GetRewardInfo(crateDataInfo.GameItem.RewardReference.Id, _viewModel.OnRewardInfoReceived, null);
        }
    }
}
