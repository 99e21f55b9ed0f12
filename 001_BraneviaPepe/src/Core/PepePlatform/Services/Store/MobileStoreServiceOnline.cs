/*
 * Connects the game's in-app purchases to Unity IAP and reports each outcome back to one waiting
 * caller. Once the game item service is ready, it reads the external price references and
 * registers each one's SKU for the current platform's store as a consumable product. It then
 * starts Unity IAP with itself as the listener. Status becomes Ready on init success, on init
 * failure, or after a five-second wait, and _iapInitialized records whether purchasing is usable.
 * PurchaseProduct stores one callback, which the store events ProcessPurchase, OnPurchaseDeferred
 * and OnPurchaseFailed invoke once and then clear. Purchases that arrive with no callback pending
 * are confirmed here and reported to the store service directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
    public class MobileStoreServiceOnline : IMobileStoreService, IStoreListener
    {
        /// <summary>
        /// Localization key for the buy-button label shown instead of a price when IAP is not
        /// initialized.
        /// </summary>
        private const string _defaultBuyButtonLocalization = "ui_text_building_store_buy";

        /// <summary>
        /// Chosen from Application.platform, and the key for every ExternalPriceReferenceDict
        /// lookup, so it must be set before products are added or looked up.
        /// </summary>
        private EExternalStoreType _storeType;
        private IStoreController _storeController;
        private ITransactionHistoryExtensions _transactionHistoryExtensions;
        /// <summary>
        /// Callback of the single purchase in flight. Each notification path invokes it at most
        /// once and then nulls it, and a new PurchaseProduct call replaces any unanswered one.
        /// </summary>
        private Action<MobilePurchase> _callback;
        private string _defaultBuyButtonText;
        /// <summary>
        /// USD amount of the most recently requested purchase, read only by the failure analytics
        /// in OnPurchaseFailed.
        /// </summary>
        private int _purchaseUsdPrice;
        /// <summary>
        /// Set true only in OnInitialized; PurchaseProduct and GetPrice check it before touching
        /// _storeController, which stays null until then.
        /// </summary>
        private bool _iapInitialized;
        /// <summary>
        /// Seconds, compared against Time.deltaTime summed over frames.
        /// </summary>
        private const int _timeout = 5;
        private readonly List<GIExternalPriceReferences> _priceReferences = new List<GIExternalPriceReferences>();

        public MobileStoreServiceOnline(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            // Runs as a coroutine because it has to wait across frames for the game item service
            // and for the store callbacks.
            EventProxy.StartCoroutine(ManagedInitialization());
        }

        private IEnumerator ManagedInitialization()
        {
            var gameItemService = _parent.Get<BaseGameItemService>();
            var module = StandardPurchasingModule.Instance();

            // Price references come from the game item service, so products can only be built once
            // that service reports Ready.
            while (gameItemService.Status != EStatus.Ready)
            {
                yield return null;
            }

            var builder = ConfigurationBuilder.Instance(module);

            // Must run before the loop below, which indexes each reference by _storeType.
            SetExternalStoreType();

            //Get prices refs from server
            gameItemService.GetGameItemsByType(_priceReferences, GameItemType.ExternalPriceReferences);

            //Parse store and setup productCatalog
            for (var i = 0; i < _priceReferences.Count; i++)
            {
                var reference = _priceReferences[i];
                // The dictionary indexer throws if a reference has no entry for the current store.
                var skuAndPriceUsd = reference.ExternalPriceReferenceDict[_storeType];
                builder.AddProduct(skuAndPriceUsd.SkuLabel, ProductType.Consumable);
            }
            
            // The result arrives through OnInitialized or OnInitializeFailed, and both set Status
            // to Ready, which ends the loop below.
            UnityPurchasing.Initialize(this, builder);
            
            // [WORKAROUND] We saw cases where Store's Initialize() doesn't produce OnInitialized nor OnInitializeFailed
            // In that case, won't block the requester status. Let the client start without IAP support
            float time = 0f;
            // Example: at 60 fps each frame adds about 0.0167, so the wait gives up after roughly
            // 300 frames, once time exceeds 5.
            while (Status != EStatus.Ready)
            {
                yield return null;
                time += Time.deltaTime;
                if (time > _timeout)
                {
                    _iapInitialized = false;
                    Status = EStatus.Ready;
                    yield break;
                }
            }
        }

        public override void AfterInitialize()
        {
        }

        /// <summary>
        /// Every platform except iPhone, including the editor, maps to the Google store.
        /// </summary>
        private void SetExternalStoreType()
        {
            var platformId = Application.platform;
            
            switch (platformId)
            {
                case RuntimePlatform.IPhonePlayer:
                    _storeType = EExternalStoreType.AppleAppStore;
                    break;
                default:
                    _storeType = EExternalStoreType.GoogleAppStore;
                    break;
            }
        }

        /// <summary>
        /// Finds the Unity IAP product whose store-specific ID equals the SKU for the current
        /// store; needs the controller set in OnInitialized.
        /// </summary>
        private Product GetProduct(GIExternalPriceReferences priceReference)
        {
            var skuAndPriceUsd = priceReference.ExternalPriceReferenceDict[_storeType];
            var product = _storeController.products.WithStoreSpecificID(skuAndPriceUsd.SkuLabel);
            return product;
        }

        public override void PurchaseProduct(GIExternalPriceReferences priceReference, Action<MobilePurchase> callback)
        {
            // Stored before the initialized check so that the PurchasingUnavailable error still
            // reaches this caller.
            _callback = callback;
            
            if (!_iapInitialized)
            {
                NotifyPurchaseError(PurchaseFailureReason.PurchasingUnavailable);
                return;
            }

            _purchaseUsdPrice = priceReference.ExternalPriceReferenceDict[_storeType].UsdAmount;
            var targetProduct = GetProduct(priceReference);
            // The outcome arrives later through ProcessPurchase, OnPurchaseDeferred or
            // OnPurchaseFailed.
            _storeController.InitiatePurchase(targetProduct);
        }

        public override string GetPrice(GIExternalPriceReferences priceReference)
        {
            if (!_iapInitialized)
            {
                // The label is localized once and cached, then reused on later calls while IAP
                // stays unavailable.
                if (string.IsNullOrEmpty(_defaultBuyButtonText)) _defaultBuyButtonText  = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(_defaultBuyButtonLocalization);
                return _defaultBuyButtonText;
            }

            return GetProduct(priceReference).metadata.localizedPriceString;
        }

        /// <summary>
        /// Tells the store the pending purchase is finished, then returns true only if the product
        /// carries a non-empty transaction ID.
        /// </summary>
        public override bool ConfirmPurchaseProduct(GIExternalPriceReferences priceReference)
        {
            var targetProduct = GetProduct(priceReference);
            _storeController.ConfirmPendingPurchase(targetProduct);

            if (!string.IsNullOrEmpty(targetProduct.transactionID))
            {
                return true;
            }

            return false;
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _transactionHistoryExtensions = extensions.GetExtension<ITransactionHistoryExtensions>();

            var appleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Purchases that the Apple store reports as deferred are routed to OnPurchaseDeferred.
            appleExtensions.RegisterPurchaseDeferredListener((Product product) => OnPurchaseDeferred(product));
            
            _iapInitialized = true;
            Status = EStatus.Ready;
            
            AnalyticsManager.Instance.TrackStoreEvent("store_init_success");
        }

        /// <summary>
        /// Whatever the reason, IAP stays disabled but Status still becomes Ready so the service
        /// does not block startup; reasons not listed in the switch are not logged.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogWarning("[DEBUG_IAP] Couldn't identify app in store.");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Debug.LogWarning("[DEBUG_IAP] There are no available products for purchase.");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    Debug.LogWarning("[DEBUG_IAP] Purchasing Unavailable. Maybe billing is disabled?");
                    break;
            }

            _iapInitialized = false;
            Status = EStatus.Ready;
            AnalyticsManager.Instance.TrackStoreEvent("store_init_failed");
        }

        private void OnPurchaseDeferred(Product product)
        {
            // Marked Success with PurchaseDeferred true, so the caller can tell this
            // not-yet-completed purchase from a finished one.
            var purchase = new MobilePurchase
            {
                StoreType = _storeType,
                Success = true,
                Sku = product.definition.storeSpecificId,
                Receipt = product.receipt,
                Transaction = product.transactionID,
                CurrencyCode = product.metadata.isoCurrencyCode,
                LocalizedPrice = product.metadata.localizedPrice,
                PurchaseDeferred = true
            };
            
            if (_callback != null)
            {
                _callback(purchase);
                _callback = null;
            }
            
            // Tracked even when no callback was waiting.
            ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent("transaction_deferred", product.transactionID);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchase)
        {
            var mobilePurchase = new MobilePurchase
            {
                StoreType = _storeType,
                Success = true,
                Sku = purchase.purchasedProduct.definition.storeSpecificId,
                Receipt = purchase.purchasedProduct.receipt,
                Transaction = purchase.purchasedProduct.transactionID,
                CurrencyCode = purchase.purchasedProduct.metadata.isoCurrencyCode,
                LocalizedPrice = purchase.purchasedProduct.metadata.localizedPrice,
                PurchaseDeferred = false
            };

            // A waiting caller means this purchase came from PurchaseProduct in this session.
            if (_callback != null)
            {
                _callback(mobilePurchase);
                _callback = null;
                // Pending leaves the transaction open in the store until ConfirmPurchaseProduct
                // calls ConfirmPendingPurchase for it.
                return PurchaseProcessingResult.Pending;
            }
            else //purchase reestablished when app is restarted
            {
                ProcessPendingPurchase(mobilePurchase);
                // Complete tells Unity IAP it may finish the transaction, since
                // ProcessPendingPurchase has already confirmed it.
                return PurchaseProcessingResult.Complete;
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
        {
            // The store-specific error code and description are read for the log and analytics;
            // message stays empty when no description exists.
            string purchaseErrorCode = _transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode().ToString();
            string message = string.Empty;
            if (_transactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
            {
                message = _transactionHistoryExtensions.GetLastPurchaseFailureDescription().message;
            }

            switch (purchaseFailureReason)
            {
                // A user cancellation is not logged as an error, but it still notifies the caller
                // and analytics below.
                case PurchaseFailureReason.UserCancelled:
                    break;
                default:
                    Debug.LogErrorFormat("[IAP_ERROR] Purchase failed for '{0}' with purchaseFailureReason = '{1}'. TransactionID = {2} | Receipt = {3} | Code = {4} | Message = {5}", product.definition.storeSpecificId, purchaseFailureReason, product.transactionID, product.receipt, purchaseErrorCode, message);
                    break;
            }
            
            NotifyPurchaseError(purchaseFailureReason);
            
            AnalyticsManager.Instance.TrackSysPaymentError(product, _purchaseUsdPrice, purchaseFailureReason.ToString(), "iap", purchaseErrorCode, message);
        }

        #endregion

        /// <summary>
        /// The failure result sets only Success and UserCanceled. Nothing happens when no callback
        /// is pending, for example after a result was already delivered.
        /// </summary>
        private void NotifyPurchaseError(PurchaseFailureReason purchaseFailureReason)
        {
            if (_callback != null)
            {
                var purchase = new MobilePurchase
                {
                    Success = false,
                    UserCanceled = purchaseFailureReason == PurchaseFailureReason.UserCancelled
                };
                _callback(purchase);
                _callback = null;
            }
        }

        /// <summary>
        /// Rebuilds the server confirmation for a purchase that had no waiting caller, using the
        /// matching price reference's SKU and USD amount.
        /// </summary>
        private void ProcessPendingPurchase(MobilePurchase mobilePurchase)
        {
            var priceReference = GetPriceReference(mobilePurchase);
            priceReference.TryGetPriceProductId(mobilePurchase.StoreType, out var skuAndUsdAmount);

            var info = new ConfirmPurchaseInfo
            {
                ExternalPurchaseReceipt = mobilePurchase.Receipt,
                LocalCurrencyAmount = (int)(mobilePurchase.LocalizedPrice * 100), // NOTE: We are dealing with cents
                LocalCurrencyName = mobilePurchase.CurrencyCode,
                StoreId = "pending",
                StoreVersion = 0,
                ProductSku = skuAndUsdAmount.SkuLabel,
                UsdAmount = skuAndUsdAmount.UsdAmount,
            };

            // The store is confirmed first, and the server is told only when that product has a
            // transaction ID.
            bool shouldCompletePurchase = ConfirmPurchaseProduct(priceReference);
            if (shouldCompletePurchase)
            {
                // The server's answer is ignored.
                _parent.Get<IStoreService>().ConfirmPendingPurchaseTransactionProduct(info, success => { /* NOTE: Nothing to do here ... */});
            }
        }
        
        /// <summary>
        /// Fetches a fresh list rather than reusing _priceReferences, and scans it for the
        /// reference whose SKU for the purchase's store equals the purchase SKU; returns null when
        /// none match.
        /// </summary>
        private GIExternalPriceReferences GetPriceReference(MobilePurchase mobilePurchase)
        {
            var gameItemService = _parent.Get<BaseGameItemService>();
            var priceReferences = new List<GIExternalPriceReferences>();
            gameItemService.GetGameItemsByType(priceReferences, GameItemType.ExternalPriceReferences);

            for (var i = 0; i < priceReferences.Count; i++)
            {
                var reference = priceReferences[i];
                if (string.Equals(reference.ExternalPriceReferenceDict[mobilePurchase.StoreType].SkuLabel, mobilePurchase.Sku))
                {
                    return reference;
                }
            }

            return null;
        }
    }
}
