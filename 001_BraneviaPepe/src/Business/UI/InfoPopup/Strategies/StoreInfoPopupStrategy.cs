/*
 * Shows a store product in the large info popup and runs its purchase from the primary button.
 * SetContext stores the product; OnShow, which logs an error and returns when none is set, lets
 * the view model build the product view, purchase limit and event elements, adds a free-buy yellow
 * button for free conversion products and requests the product's rewards. Closing and buying both
 * send an info-button analytics event labelled with the current store's action and the product
 * tag.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public class StoreInfoPopupStrategy : InfoPopupStrategy
    {
        private const string _freeLocKey = "storelink_free_buy_button";

        private StoreProduct _storeProduct;

        public StoreInfoPopupStrategy(LargeInfoPopupViewModel viewModel) : base(viewModel)
        {
        }

        public override void SetContext(object data)
        {
            _storeProduct = data as StoreProduct;
        }

        public override void OnShow()
        {
            if (_storeProduct == null)
            {
                Debug.LogError("[StoreInfoPopupStrategy::OnShow] _storeProduct field isn't set!");
                return;
            }

            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            LiveOpsEventFacade liveOpsEventFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            StoreFacade storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();

            _viewModel.EnableAutoPopupExpansion = true;

            _viewModel.SetupStoreProductView(_storeProduct, localizationService, assetFacade, storeFacade);
            _viewModel.SetupPurchaseLimit(_storeProduct, liveOpsEventFacade, localizationService);
            _viewModel.SetupEventElements(_storeProduct, liveOpsEventFacade);

            _viewModel.PrimaryButtonInteractable.Value = true;

            var conversionProduct = _storeProduct.BaseProduct as GIConversionProduct;

            // Only conversion products that the store facade reports as free get the yellow
            // free-buy button.
            if (conversionProduct != null && storeFacade.IsFree(conversionProduct))
            {
                _viewModel.EnableYellowButton.Value = true;
                _viewModel.YellowButtonText.Value = localizationService.Localize(_freeLocKey);
            }

            _viewModel.Layout.Value = EInfoPopupLayout.Simple;

            var infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            infoButtonFacade.GetProductRewardInfo(_storeProduct.BaseProduct.Id, _viewModel.OnRewardInfoReceived);
        }

        public override void OnCloseAction()
        {
            TrackAnalyticsEvent(false);
        }

        private void TrackAnalyticsEvent(bool completedAction)
        {
            PlayerItemStore currentStore = ServiceFactory.Instance.Resolve<ShopFacade>().CurrentStore;
            // With no current store the prefix is empty, so the label is a space followed by the
            // product tag.
            string storeActionString = currentStore != null ? AnalyticsManager.Instance.ToStoreAction(currentStore.StoreIdentifier) : string.Empty;

            AnalyticsManager.Instance.TrackInfoButtonEvent(storeActionString + " " + _storeProduct.Tag, "store_item", completedAction, string.Empty);
        }

        public override void OnPrimaryAction()
        {
            StoreFacade storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();
            // OnPurchaseEnded is the store facade's callback for when the purchase finishes.
            bool success = storeFacade.PurchaseProduct(_storeProduct.BaseProduct, OnPurchaseEnded);

            TrackAnalyticsEvent(success);

            // On success the button stays disabled until OnPurchaseEnded runs; on failure it stays
            // interactable.
            if (success)
            {
                // Debounce
                _viewModel.PrimaryButtonInteractable.Value = false;
            }
        }

        private void OnPurchaseEnded()
        {
            _viewModel.PrimaryButtonInteractable.Value = true;
        }
    }
}
