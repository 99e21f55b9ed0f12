/*
 * Shows a small info popup for one store product. SetData stores the product. OnShow resets the
 * bindings, fills the header, body, image, price, purchase limit and event timer through the base
 * helpers, and then requests reward info by product id, with OnRewardInfoReceived as the callback.
 * The primary action starts a purchase, and the button stays non-interactable until the purchase
 * callback runs.
 */
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Frictionless;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;


namespace Branevia.Pepe.Business.UI.InfoPopup
{
    public sealed class SmallInfoPopupViewModel : BaseInfoButtonViewModel
    {
        public PropertyBinding<bool> EnableFreeButton = new PropertyBinding<bool>();


        private StoreProduct _storeProduct;
        public SmallInfoPopupViewModel()
        {
        }

        public override void SetData(object data)
        {
            // Any other payload type leaves _storeProduct null.
            _storeProduct = data as StoreProduct;
        }

        public override void OnShow()
        {
            base.OnShow();

            // With no product, OnShow returns before Reset, so the bindings keep whatever the last
            // shown product set.
            if (_storeProduct == null)
            {
                return;
            }

            Reset();
            ResetButtons();

            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            StoreFacade storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();
            LiveOpsEventFacade eventFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();

            SetupStoreProductView(_storeProduct,localizationService,assetFacade,storeFacade);
            SetupPurchaseLimit(_storeProduct, eventFacade, localizationService);
            SetupEventElements(_storeProduct, eventFacade);
            PrimaryButtonInteractable.Value = true;

            string productId = _storeProduct.BaseProduct.Id;

            // The rewards may arrive later through the callback; until then IsRewardLoaded stays
            // false from Reset.
            ServiceFactory.Instance.Resolve<InfoButtonFacade>().GetProductRewardInfo(productId, OnRewardInfoReceived);
        }

        public override void OnPrimaryAction()
        {
            // The button is disabled only when PurchaseProduct returns true; OnPurchaseEnded
            // re-enables it.
            if (ServiceFactory.Instance.Resolve<StoreFacade>().PurchaseProduct(_storeProduct.BaseProduct, OnPurchaseEnded))
            {
                PrimaryButtonInteractable.Value = false;
            }
        }

        private void OnPurchaseEnded()
        {
            PrimaryButtonInteractable.Value = true;
        }

        /// <summary>
        /// Extends the base reset with the free-button flag.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            EnableFreeButton.Value = false;
        }


    }
}
