/*
 * Runs the client side of store purchases against the platform and answers catalog and price
 * lookups. Initialize starts a coroutine that copies transaction products, conversion products and
 * price tiers from the game item service, waits for the player inventory and then marks the
 * service Ready; the lookup methods read those three lists. Conversion purchases are one request.
 * Real-money purchases take two: a start request that returns a transaction log, then a finish
 * request that sends the store receipt with that log's id. Each request is built here and sent
 * through the platform facade, and its handlers turn the reply into a result for the caller,
 * raising critical errors on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Service.Store;
using Pepe.Client.Services.Transport.Store;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Conversion;
using Frictionless;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
    /// <summary>
    /// The lookup methods expect Initialize to have been called first, because they read the
    /// catalog lists that the initialization coroutine assigns.
    /// </summary>
    public class StoreServiceOnline : IStoreService
    {
        /// <summary>
        /// Wall-clock time from the start of the initialization coroutine until it marks the
        /// service Ready, including every frame spent waiting. AfterInitialize reports it in
        /// milliseconds.
        /// </summary>
        TimeSpan _initializeTime;

        /// <summary>
        /// Catalogs are copied from the game item service once, during initialization, and this
        /// class never reloads them. GetProduct searches the first two lists and GetPriceTier
        /// searches the third.
        /// </summary>
        List<GITransactionProduct> _transactionProducts;
        List<GIConversionProduct> _conversionProducts;
        List<GIExternalPriceReferences> _priceTiers;

        public StoreServiceOnline(ClientServices pParent) : base(pParent)
        {
        }

        /// <summary>
        /// Both overloads go through the shared service error factory under the Store group. One
        /// takes transport-level error responses, the other takes result codes that came back
        /// inside an otherwise successful reply.
        /// </summary>
        private void NotifyError(global::Pepe.Client.Services.Common.Model.Response.ErrorResponse errorResponse)
        {
            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Store, errorResponse));
        }

        private void NotifyError(EPurchaseProductResultCode code)
        {
            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Store, code));
        }

        /// <summary>
        /// Returns at once. Status becomes Ready only when the coroutine finishes, which may be
        /// several frames later.
        /// </summary>
        public override void Initialize()
        {
            Branevia.Util.EventProxy.StartCoroutine(ManagedInitialization());
        }

        IEnumerator ManagedInitialization()
        {
            DateTime start = DateTime.Now;
            var gameItemService = _parent.Get<BaseGameItemService>();
            _transactionProducts = new List<GITransactionProduct>();
            // Yielding null resumes the coroutine on the next frame, so this is a per-frame poll
            // with no timeout. If the service never becomes Ready and the type never appears,
            // initialization never completes.
            while (gameItemService.Status != EStatus.Ready && !gameItemService.HasType(GameItemType.TransactionProduct))
            {
                yield return null;
            }
            // The newly created list is passed in as the destination for the transaction products.
            gameItemService.GetGameItemsByType<GITransactionProduct>(_transactionProducts, GameItemType.TransactionProduct);

            _conversionProducts = new List<GIConversionProduct>();
            // Like the other waits, this one ends once the service is Ready or the type is present.
            while (gameItemService.Status != EStatus.Ready && !gameItemService.HasType(GameItemType.ConversionProduct))
            {
                yield return null;
            }
            gameItemService.GetGameItemsByType<GIConversionProduct>(_conversionProducts, GameItemType.ConversionProduct) ;

            _priceTiers = new List<GIExternalPriceReferences>();
            while (gameItemService.Status != EStatus.Ready && !gameItemService.HasType(GameItemType.ExternalPriceReferences))
            {
                yield return null;
            }
            gameItemService.GetGameItemsByType<GIExternalPriceReferences>(_priceTiers, GameItemType.ExternalPriceReferences);
            
            // The store is marked Ready only after the inventory is. Callers that wait on this
            // Status can therefore use the inventory-backed lookups in GetPaymentItems,
            // GetStoreByName and the purchase handlers.
            IPlayerInventory inventory = _parent.Get<IPlayerInventory>();
            while (inventory.Status != EStatus.Ready)
            {
                yield return null;
            }

            // Status, both analytics flags and the elapsed time are set together, and only here.
            // No path in this method sets AnalyticsInitSuccess to false.
            Status = EStatus.Ready;
            AnalyticsInitSuccess = true;
            AnalyticsInitComplete = true;
            _initializeTime = DateTime.Now - start;
            
        }

        public override void AfterInitialize()
        {
            // Sends the success flag and the duration in whole milliseconds; the cast drops the
            // fractional part. DateTime.Now.Millisecond is only the millisecond part of the
            // current time, from 0 to 999.
            AnalyticsManager.Instance.AddStoreServiceInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }
        
        /// <summary>
        /// Builds one conversion request and picks its handlers from the product's first purchased
        /// item. A crate gets a wrapped callback that hands back the new crate and sets the crate
        /// UI state. Any other item uses the plain handlers.
        /// </summary>
        public override void PurchaseConversionProduct(GIConversionProduct product, Action<PurchaseConversionProductResult, object> callback)
        {
            var request = new global::Pepe.Client.Services.Transport.Store.Conversion.TPurchaseConversionProductRequest()
            {
                ConversionProductId = product.Id
            };

            global::Pepe.Client.Services.Service.Store.PurchaseConversionProduct service = null;

            // Only the first purchased item decides the crate path. A product with no purchased
            // items falls through to the default service below.
            GIQuantifiedGameItemReference purchasedItem = product.PurchasedItems.FirstOrDefault();
            
            if (purchasedItem != null)
            {
                GIBaseItem item = _parent.Get<BaseGameItemService>().GetGameItemById<GIBaseItem>(purchasedItem.ItemId);
                if (item.Type == GameItemType.Crate)
                {
                    // On the crate path the inventory's cache update is the finish handler itself.
                    // Unlike OnFinishedConversionProduct, this dispatches no event leaderboard
                    // deltas.
                    service = new global::Pepe.Client.Services.Service.Store.PurchaseConversionProduct(request,
                        response =>
                        {
                            PurchaseConversionProductResponse(response, (result, resultData) =>
                            {
                                if (callback != null)
                                {
                                    // On success this runs after RefreshItemByUniqueId has
                                    // finished, so the lookup sees the refreshed inventory. Crate
                                    // is null if no unassigned crate with this item id is found.
                                    PlayerItemCrate crate = GetPurchasedPlayerCrate(purchasedItem.ItemId);
                                    callback(result, new CratePurchaseResult()
                                    {
                                        Crate = crate
                                    });
                                }

                                // Set after every reply that reaches the success path, whether or
                                // not its result code is SUCCESS. Transport errors go straight to
                                // the caller's callback and leave the UI state unchanged.
                                UiFlowFacade uiFlowFacade = ServiceFactory.Instance.Resolve<UiFlowFacade>();
                                uiFlowFacade.CrateUiState = UiStateHelper.CrateShop;
                            });
                        },
                        (response) => { PurchaseConversionProductError(response, callback); },
                        _parent.Get<IPlayerInventory>().CacheUpdateCallback
                    );
                }
            }

            // Reached for non-crate products and for products with no purchased item.
            if (service == null)
            {
                service = new global::Pepe.Client.Services.Service.Store.PurchaseConversionProduct(request,
                    response => { PurchaseConversionProductResponse(response, callback); },
                    (response) => { PurchaseConversionProductError(response, callback); }, OnFinishedConversionProduct);
            }

            // The facade sends the request, and the reply is routed to the success or error
            // handler registered on the service object.
            global::Pepe.Client.Services.PepePlatformFacade.Instance()
                .MakeRequest<global::Pepe.Client.Services.Transport.Store.Conversion.TPurchaseConversionProductResponse,
                    global::Pepe.Client.Services.Common.Model.Response.ErrorResponse>(service);
        }

        /// <summary>
        /// Event leaderboard deltas are dispatched before the inventory cache is updated from the
        /// same parsed response.
        /// </summary>
        private void OnFinishedConversionProduct(
            global::Pepe.Client.Services.Common.Model.Response.ParsedServiceResponse parsedResponse)
        {
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(parsedResponse);
        }

        private void PurchaseConversionProductResponse(
            global::Pepe.Client.Services.Transport.Store.Conversion.TPurchaseConversionProductResponse response,
            Action<PurchaseConversionProductResult, object> callback)
        {
            // A non-SUCCESS result code still arrives on the success path, so it is raised as a
            // critical error here and the callback gets a result with no extra data.
            if (response.Result.Code != TEPurchaseProductResultCode.SUCCESS)
            {
                NotifyError(EPurchaseProductResultCodeUtils.From(response.Result.Code));

                if (callback != null)
                {
                    callback(new PurchaseConversionProductResult(response), null);
                }
            }
            else
            {
                // The log lists both what was paid and what was received, and their identifiers
                // are combined so that one refresh reloads them all before the callback runs. For
                // example, two payment items and one purchased item give a list of three
                // identifiers, with the payment items first.
                TStorePurchaseConversionLogItems items = response.Result.StorePurchaseConversionLog.StorePurchaseConversionLogItems;

                var purchaseInventoryItems = items.PaymentItems.Concat(items.PurchasedItems);
                var itemUniqueID = purchaseInventoryItems.Select(item => item.ItemIdentifier).ToList();
                
                _parent.Get<IPlayerInventory>().RefreshItemByUniqueId(itemUniqueID, (list) =>
                {
                    PurchaseConversionProductResult result = new PurchaseConversionProductResult(response);
                    callback(result, null);
                });
            }
        }

        private void PurchaseConversionProductError(
            global::Pepe.Client.Services.Common.Model.Response.ErrorResponse response,
            Action<PurchaseConversionProductResult, object> callback)
        {
            // A failed result that carries the transport error code. The callback is always
            // invoked, with no extra data.
            var result = new PurchaseConversionProductResult()
            {
                Success = false,
                GenericCode = response.Code
            };

            // A custom error is passed back to the caller as its type and is not raised as
            // critical. Any other error response goes through NotifyError.
            if (response.customError != null)
            {
                result.CustomError = response.customError.Type;
            }
            else
            {
                NotifyError(response);
            }

            callback(result, null);
        }
        
        /// <summary>
        /// First step of a real-money purchase. The result object created here keeps the store and
        /// product, so FinishPurchaseTransactionProduct can later read them together with the log
        /// the server returns.
        /// </summary>
        public override void StartPurchaseTransactionProduct(
            GITransactionProduct product, 
            PlayerItemStore store, 
            Action<PurchaseTransactionResult> callback)
        {
            PurchaseTransactionResult result = new PurchaseTransactionResult()
            {
                Store = store,
                Product = product
            };
            
            PurchaseTransactionProduct(product, serviceResult => { OnStartPurchase(result, serviceResult, callback); });
        }

        /// <summary>
        /// Fills in the same result object created in StartPurchaseTransactionProduct, so the
        /// caller gets the store, the product and the server reply in one object.
        /// </summary>
        private void OnStartPurchase(PurchaseTransactionResult result, PurchaseTransactionProductResult serviceResult, Action<PurchaseTransactionResult> callback)
        {
            result.ServiceResult = serviceResult;
            callback(result);
        }

        /// <summary>
        /// Sends the start request. Its finish handler only updates the inventory cache and
        /// dispatches no leaderboard deltas.
        /// </summary>
        void PurchaseTransactionProduct(GITransactionProduct product, Action<PurchaseTransactionProductResult> callback)
        {
            var request = new global::Pepe.Client.Services.Transport.Store.Transaction.TStartPurchaseTransactionProductRequest()
            {
                TransactionProductId = product.Id
            };

            global::Pepe.Client.Services.Service.Store.StartPurchaseTransactionProduct service =
                new global::Pepe.Client.Services.Service.Store.StartPurchaseTransactionProduct(request,
                    response => { StartPurchaseTransactionProductResponse(response, callback); },
                    response => { StartPurchaseTransactionProductErrorResponse(response, callback); },
                    _parent.Get<IPlayerInventory>().CacheUpdateCallback);

            global::Pepe.Client.Services.PepePlatformFacade.Instance()
                .MakeRequest<global::Pepe.Client.Services.Transport.Store.Transaction.TStartPurchaseTransactionProductResponse,
                    global::Pepe.Client.Services.Common.Model.Response.ErrorResponse>(service);
        }

        private void StartPurchaseTransactionProductResponse(
            global::Pepe.Client.Services.Transport.Store.Transaction.TStartPurchaseTransactionProductResponse response,
            Action<PurchaseTransactionProductResult> callback)
        {
            // A non-SUCCESS code is raised as critical, but the callback still receives a result
            // built from the reply. Callers must check that result before moving on to the finish
            // step.
            if (response.Result.Code != TEPurchaseProductResultCode.SUCCESS)
            {
                NotifyError(EPurchaseProductResultCodeUtils.From(response.Result.Code));
            }

            PurchaseTransactionProductResult result = new PurchaseTransactionProductResult(response);
            callback(result);
        }

        /// <summary>
        /// Transport failure: it is raised as critical and still reported to the callback, with a
        /// result built from the error response.
        /// </summary>
        private void StartPurchaseTransactionProductErrorResponse(
            global::Pepe.Client.Services.Common.Model.Response.ErrorResponse response,
            Action<PurchaseTransactionProductResult> callback)
        {
            NotifyError(response);
            callback(new PurchaseTransactionProductResult(response));
        }

        /// <summary>
        /// Second step of a real-money purchase, and it needs the result of the start step.
        /// ServiceResult.Log.Id ties this receipt to the server-side transaction log, and Store
        /// supplies the store id and version.
        /// </summary>
        public override void FinishPurchaseTransactionProduct(
            MobilePurchase mobilePurchase,
            PurchaseTransactionResult result,
            Action<PurchaseTransactionProductResult> callback)
        {
            SkuLabelAndUsdAmount skuLabelAndUsdAmount;
            // The USD amount comes from the product's price tier, found by its PriceReference, and
            // from the platform store the purchase was made in.
            GIExternalPriceReferences priceTier = GetPriceTier(result.Product.PriceReference);
            priceTier.TryGetPriceProductId(mobilePurchase.StoreType, out skuLabelAndUsdAmount);

            var request = new global::Pepe.Client.Services.Transport.Store.Transaction.TFinishPurchaseTransactionProductRequest()
            {
                // LocalCurrencyAmount is sent in hundredths. A localized price of 4.5 becomes 450,
                // and the int cast truncates toward zero any fraction left after the
                // multiplication.
                ExternalStoreReceipt = mobilePurchase.Receipt,
                StorePurchaseTransactionLogId = result.ServiceResult.Log.Id,
                UsdAmount = skuLabelAndUsdAmount.UsdAmount,
                LocalCurrencyAmount = (int) (mobilePurchase.LocalizedPrice * 100),
                LocalCurrencyName = mobilePurchase.CurrencyCode,
                StoreId = result.Store.PlayerItemId,
                StoreVersion = result.Store.Version
            };

            // Unlike the start step, the finish handler here dispatches leaderboard deltas before
            // updating the inventory cache.
            global::Pepe.Client.Services.Service.Store.FinishPurchaseTransactionProduct service =
                new global::Pepe.Client.Services.Service.Store.FinishPurchaseTransactionProduct(request,
                    response => { FinishPurchaseTransactionProductResponse(response, callback); },
                    response => { FinishPurchaseTransactionProductError(response, callback); },
                    OnFinishedTransactionProduct);

            global::Pepe.Client.Services.PepePlatformFacade.Instance()
                .MakeRequest<global::Pepe.Client.Services.Transport.Store.Transaction.TFinishPurchaseTransactionProductResponse,
                    global::Pepe.Client.Services.Common.Model.Response.ErrorResponse>(service);
        }

        /// <summary>
        /// Same two steps, in the same order, as OnFinishedConversionProduct.
        /// </summary>
        private void OnFinishedTransactionProduct(
            global::Pepe.Client.Services.Common.Model.Response.ParsedServiceResponse parsedResponse)
        {
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(parsedResponse);
        }

        private void FinishPurchaseTransactionProductResponse(
            global::Pepe.Client.Services.Transport.Store.Transaction.TFinishPurchaseTransactionProductResponse response,
            Action<PurchaseTransactionProductResult> callback)
        {
            // Same handling as the start reply: a non-SUCCESS code raises a critical error, and
            // the callback is always called with the parsed result.
            if (response.Result.Code != TEPurchaseProductResultCode.SUCCESS)
            {
                NotifyError(EPurchaseProductResultCodeUtils.From(response.Result.Code));
            }

            PurchaseTransactionProductResult result = new PurchaseTransactionProductResult(response);
            callback(result);
        }

        private void FinishPurchaseTransactionProductError(
            global::Pepe.Client.Services.Common.Model.Response.ErrorResponse response,
            Action<PurchaseTransactionProductResult> callback)
        {
            NotifyError(response);
            callback(new PurchaseTransactionProductResult(response));
        }

        /// <summary>
        /// Completes a purchase identified by product SKU rather than by a transaction log id, so
        /// it needs no earlier start step. The caller learns only success or failure.
        /// </summary>
        public override void ConfirmPendingPurchaseTransactionProduct(
            ConfirmPurchaseInfo info,
            Action<bool> callback)
        {
            var request =
                new global::Pepe.Client.Services.Transport.Store.Transaction.TFinishPurchaseTransactionProductWithSkuRequest()
                {
                    // The local amount is scaled by 100, as in the normal finish step, so an
                    // amount of 12 is sent as 1200.
                    ExternalStoreReceipt = info.ExternalPurchaseReceipt,
                    LocalCurrencyAmount = info.LocalCurrencyAmount * 100,
                    LocalCurrencyName = info.LocalCurrencyName,
                    ProductSku = info.ProductSku,
                    StoreId = info.StoreId,
                    StoreVersion = info.StoreVersion,
                    UsdAmount = info.UsdAmount
                };

            // The finish handler only updates the inventory cache. The reply is parsed as the same
            // response type used by the normal finish request.
            global::Pepe.Client.Services.Service.Store.FinishPurchaseTransactionProductWithSku service =
                new global::Pepe.Client.Services.Service.Store.FinishPurchaseTransactionProductWithSku(request,
                    response => { OnConfirmPendingPurchaseSuccess(response, callback); },
                    response => { OnConfirmPendingPurchaseError(response, callback); },
                    _parent.Get<IPlayerInventory>().CacheUpdateCallback);

            global::Pepe.Client.Services.PepePlatformFacade.Instance()
                .MakeRequest<global::Pepe.Client.Services.Transport.Store.Transaction.TFinishPurchaseTransactionProductResponse,
                    global::Pepe.Client.Services.Common.Model.Response.ErrorResponse>(service);
        }

        private void OnConfirmPendingPurchaseSuccess(
            global::Pepe.Client.Services.Transport.Store.Transaction.TFinishPurchaseTransactionProductResponse response,
            Action<bool> callback)
        {
            // A receipt that was already applied counts as confirmed, so retrying a pending
            // receipt is not reported as a failure. Other non-SUCCESS codes give false without raising
            // an error.
            bool success = response.Result.Code == TEPurchaseProductResultCode.SUCCESS ||
                           response.Result.Code == TEPurchaseProductResultCode.ProductAlreadyPurchased;
            callback(success);
        }

        /// <summary>
        /// Transport errors are raised as critical. Non-SUCCESS result codes on the success path
        /// only yield false.
        /// </summary>
        private void OnConfirmPendingPurchaseError(global::Pepe.Client.Services.Common.Model.Response.ErrorResponse errorResponse, Action<bool> callback)
        {
            NotifyError(errorResponse);
            callback(false);
        }

        /// <summary>
        /// Linear search over a fresh list of the inventory's store items. Returns the first store
        /// whose non-empty name equals storeName exactly (ordinal, case-sensitive), or null.
        /// </summary>
        public override PlayerItemStore GetStoreByName(string storeName)
        {
            List<PlayerItemStore> storeList = GetAllStoresAsList();
            PlayerItemStore foundStore = storeList.Find(store => 
                !string.IsNullOrEmpty(store.Name) && store.Name.Equals(storeName));
            return foundStore;
        }

        /// <summary>
        /// Returns the first store with a matching identifier, or null when none matches.
        /// </summary>
        public override PlayerItemStore GetStoreByIdentifier(EStoreIdentifier identifier)
        {
            List<PlayerItemStore> storeList = GetAllStoresAsList();
            PlayerItemStore foundStore = storeList.Find(store => store.StoreIdentifier == identifier);
            return foundStore;
        }

        /// <summary>
        /// Rebuilt from the inventory on every call. Cast throws InvalidCastException if an item of
        /// type Store is not a PlayerItemStore.
        /// </summary>
        List<PlayerItemStore> GetAllStoresAsList()
        {
            return _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Store).Cast<PlayerItemStore>().ToList();
        }

        // Return the first crate we find with an unassigned state otherwise
        // player won't be able to open a crate without an assigned state, or get error
        private PlayerItemCrate GetPurchasedPlayerCrate(string crateId)
        {
            // Resolves the inventory through the service factory rather than _parent, then scans
            // every player item that shares the crate's item id. Entries that are not crates are
            // skipped, and null is returned if none is unassigned.
            IPlayerInventory inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            List<string> itemIDList = new List<string>() {crateId};
            List<PlayerItem> craterList = inventory.GetItemsByItemId(itemIDList);
            
            for (int i = 0; i < craterList.Count; i++)
            {
                var crate = craterList[i] as PlayerItemCrate;
                if (crate != null && crate.State == ECrateState.Unassigned)
                {
                    return crate;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Localized price text for a tier, taken from the mobile store service.
        /// </summary>
        private string GetPrice(GIExternalPriceReferences priceReference)
        {
            return _parent.Get<IMobileStoreService>().GetPrice(priceReference);
        }
        
        /// <summary>
        /// Transaction products are searched before conversion products, so if both share an id the
        /// transaction product wins. Returns null when no product matches.
        /// </summary>
        public override GIBaseProduct GetProduct(string productId)
        {
            for (int i = 0; i < _transactionProducts.Count; i++)
            {
                if (_transactionProducts[i].Id.Equals(productId))
                {
                    return _transactionProducts[i];
                }
            }

            for (int i = 0; i < _conversionProducts.Count; i++)
            {
                if (_conversionProducts[i].Id.Equals(productId))
                {
                    return _conversionProducts[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches a tier whose Id equals the given price reference string. Returns null when none
        /// matches.
        /// </summary>
        public override GIExternalPriceReferences GetPriceTier(string product)
        {
            for (int i = 0; i < _priceTiers.Count; i++)
            {
                if (_priceTiers[i].Id.Equals(product))
                {
                    return _priceTiers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Chooses the price source by product kind. For a conversion product it returns the Amount
        /// of the first payment item in the tier that GetPaymentItems picks. For a transaction
        /// product it returns the store's localized price for its tier.
        /// </summary>
        public override string GetCost(GIBaseProduct product)
        {
            string cost = string.Empty;
            GIConversionProduct conversionProduct = product as GIConversionProduct;
            // A conversion product with an empty payment curve goes to the else branch. The cast
            // there fails, so cost stays empty, as it also does for a null or unknown product.
            if (conversionProduct != null && conversionProduct.PaymentItemCurve.PaymentItems.Count > 0)
            {
                List<GIQuantifiedGameItemReference> paymentItems = GetPaymentItems(conversionProduct);
                if (paymentItems != null && paymentItems.Count > 0)
                {
                    cost = paymentItems[0].Amount.ToString();
                }
            }
            else
            {
                GITransactionProduct transactionProduct = product as GITransactionProduct;
                if (transactionProduct != null)
                {
                    GIExternalPriceReferences priceReference = GetPriceTier(transactionProduct.PriceReference);
                    cost = GetPrice(priceReference);
                }
            }

            return cost;
        }

        /// <summary>
        /// Picks a payment tier from the product's curve. The index starts at the first key. If the
        /// inventory holds a payment counter under the product's id, the index becomes Value -
        /// ZeroValue + 1, clamped between the first and last keys. With keys [1, 2, 3, 5] and
        /// ZeroValue 5: Value 7 gives 3, and Value 12 gives 8, clamped to 5. Value 8 gives 4, which
        /// is not a key, so a warning is logged and null is returned.
        /// </summary>
        public override List<GIQuantifiedGameItemReference> GetPaymentItems(GIConversionProduct conversionProduct)
        {
            PlayerItemPaymentCounter playerItemPaymentCounter =  _parent.Get<IPlayerInventory>().GetItemByItemId(conversionProduct.Id) as PlayerItemPaymentCounter;
            var paymentItems = conversionProduct.PaymentItemCurve.PaymentItems;
            var paymentItemKeys = conversionProduct.PaymentItemCurve.PaymentItemKeys;
            // Min and max come from the first and last keys, so the clamp relies on the keys being
            // in ascending order.
            int paymentItemsMinIndex = paymentItemKeys[0];
            int paymentItemsDefaultIndex = paymentItemKeys[0];
            int paymentItemsMaxIndex = paymentItemKeys[paymentItemKeys.Count - 1];

            if (playerItemPaymentCounter != null)
            {
                paymentItemsDefaultIndex = playerItemPaymentCounter.Value - playerItemPaymentCounter.ZeroValue + 1;
                paymentItemsDefaultIndex = UnityEngine.Mathf.Max(paymentItemsMinIndex, UnityEngine.Mathf.Min(paymentItemsDefaultIndex, paymentItemsMaxIndex));
            }

            
            List<GIQuantifiedGameItemReference> purchaseItems;
            if (!paymentItems.TryGetValue(paymentItemsDefaultIndex, out purchaseItems))
            {
                UnityEngine.Debug.LogWarning("Can't find quantified item for conversion product id: " + conversionProduct.Id);
            }

            return purchaseItems;
        }

        /// <summary>
        /// Returns null when no store product is cached under the tag. Otherwise it returns
        /// GetCost's text, which is empty when the referenced id matches no product.
        /// </summary>
        public override string GetProductPrice(string productTag)
        {
            StoreProduct storeProduct = _parent.Get<IPlayerInventory>().GetCachedStoreProduct(productTag);

            if (storeProduct == null)
            {
                return null;
            }

            GIBaseProduct baseProduct = GetProduct(storeProduct.ModelReferenceId);
            return GetCost(baseProduct);

        }
    }
}
