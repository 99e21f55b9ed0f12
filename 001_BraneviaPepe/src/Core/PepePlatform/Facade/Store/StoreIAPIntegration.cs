/*
 * Bridges Unity IAP to the game's item and store services. The constructor registers one
 * consumable product per price reference for the detected store and starts Unity IAP
 * initialization. OnInitialized then stores the controller that GetPrice and PurchaseProduct read,
 * so those must wait until IsInitialized is true. A request held from PurchaseProduct is answered
 * through its callback by ProcessPurchase or OnPurchaseFailed. With no held request, the product
 * is traced through price reference, transaction product and containing store and reported to the
 * store service. Unity IAP is told the purchase is finished only when that report succeeds.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade.Store {
	using System;
	using System.Collections.Generic;
	using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
	using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
	using Branevia.Pepe.Core.PepePlatform.Services.Store;
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.Purchasing;
	using UnityEngine.Purchasing.Extension;

	public class StoreIAPIntegration : IStoreListener {
		/// <summary>
		/// Null until OnInitialized runs. GetPrice and PurchaseProduct dereference it.
		/// </summary>
		private IStoreController _storeController;
		/// <summary>
		/// Chosen once in the constructor and used as the key for every SKU lookup in
		/// ExternalPriceReferenceDict.
		/// </summary>
		private readonly EExternalStoreType _storeType;
		/// <summary>
		/// The request most recently passed to PurchaseProduct. While it is null, incoming
		/// purchases and failures take the pending-purchase path.
		/// </summary>
		private StoreIntegrationPurchaseRequest _purchaseRequest;
		private readonly IGameItemService _giService;
		private readonly IStoreService _storeService;

		public StoreIAPIntegration(IGameItemService giService, IStoreService storeService, IEnumerable<GIExternalPriceReferences> priceReferences) {
			_giService = giService;
			_storeService = storeService;
			StandardPurchasingModule module = StandardPurchasingModule.Instance();
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
			// GetExternalStoreType throws on an unsupported platform or Android store, so
			// construction fails there before Unity IAP starts.
			_storeType = this.GetExternalStoreType(module.androidStore);
			this.LoadProducts(_storeType, builder, priceReferences);
			// All products are added to the builder before Initialize, which answers later through
			// OnInitialized or OnInitializeFailed.
			IsInitialized = false;
			UnityPurchasing.Initialize(this, builder);
		}

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// Desktop players and editors use the Google store's SKUs. For example, WindowsEditor
		/// gives GoogleAppStore. On Android only Amazon and Google Play are accepted.
		/// </summary>
		private EExternalStoreType GetExternalStoreType(AndroidStore androidStore = UnityEngine.Purchasing.AndroidStore.NotSpecified) {
			switch (Application.platform) {
				case RuntimePlatform.Android:
					switch (androidStore) {
						case AndroidStore.AmazonAppStore:
							return EExternalStoreType.AmazonAppStore;
						case AndroidStore.GooglePlay:
							return EExternalStoreType.GoogleAppStore;
						default:
							throw new Exception(string.Format("Unsupported android store. {0}", androidStore));
					}
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsPlayer:
					return EExternalStoreType.GoogleAppStore;
				case RuntimePlatform.IPhonePlayer:
					return EExternalStoreType.AppleAppStore;
				default:
					throw new Exception("Store not supported in current platform.");
			}
		}

		/// <summary>
		/// Every product is registered as Consumable under its SKU label. The dictionary is indexed
		/// by storeType with no ContainsKey check, unlike GetTransactionProduct.
		/// </summary>
		private void LoadProducts(EExternalStoreType storeType, [NotNull] ConfigurationBuilder builder, [NotNull] IEnumerable<GIExternalPriceReferences> priceReferences) {
			foreach (GIExternalPriceReferences giReference in priceReferences) {
				SkuLabelAndUsdAmount sku = giReference.ExternalPriceReferenceDict[storeType];
				builder.AddProduct(sku.SkuLabel, ProductType.Consumable);
			}
		}

		public string GetPrice(GIExternalPriceReferences priceReference) {
			// Returned when there is no reference, no SKU for this store or no matching store
			// product, so callers always get a string.
			const string defaultPrice = "999.999";
			SkuLabelAndUsdAmount productIdLabel;
			if (priceReference == null || !priceReference.TryGetPriceProductId(_storeType, out productIdLabel)) {
				return defaultPrice;
			}
			// Looks up by store-specific id, which matches the SKU label given to AddProduct.
			Product product = this.GetProductDefinition(productIdLabel.SkuLabel);
			if (product == null) {
				return defaultPrice;
			}
			return product.metadata.localizedPriceString;
		}

		private Product GetProductDefinition(string id) {
			// WithStoreSpecificID gives null for an unknown id, and both callers check for that.
			Product product = _storeController.products.WithStoreSpecificID(id);
			return product;
		}

		/// <summary>
		/// Returns false and changes nothing when there is no SKU for this store or no such
		/// product. True means only that a purchase was started, and the outcome arrives later
		/// through the request's callback.
		/// </summary>
		public bool PurchaseProduct(StoreIntegrationPurchaseRequest request) {
			SkuLabelAndUsdAmount productIdLabel;
			if (!request.Product.TryGetPriceProductId(_storeType, out productIdLabel)) {
				return false;
			}
			Product product = this.GetProductDefinition(productIdLabel.SkuLabel);
			if (product == null) {
				return false;
			}
			// Stored before InitiatePurchase so that ProcessPurchase or OnPurchaseFailed already
			// see the request if Unity IAP answers at once.
			_purchaseRequest = request;
			_storeController.InitiatePurchase(product);
			return true;
		}

		/// <summary>
		/// Each of the three listed reasons is rethrown as an exception, and any other reason is
		/// ignored.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error) {
			switch (error) {
				case InitializationFailureReason.AppNotKnown:
					throw new Exception("Couldn't identify app in store.");
				case InitializationFailureReason.NoProductsAvailable:
					throw new Exception("There are no available products for purchase.");
				case InitializationFailureReason.PurchasingUnavailable:
					throw new Exception("Purchasing Unavailable. Maybe billing is disabled?");
			}
		}

		/// <summary>
		/// Pending leaves the purchase unfinished in Unity IAP until ConfirmPendingPurchase is
		/// called, while Complete finishes it now.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
			if (e == null) {
				return PurchaseProcessingResult.Pending;
			}
			// No request has been held, so this purchase is first reported to the store service
			// and stays pending until that succeeds.
			if (_purchaseRequest == null) {
				this.ResolvePendingPurchase(e.purchasedProduct);
				return PurchaseProcessingResult.Pending;
			}
			this.ResolveSuccessfulPurchase(e.purchasedProduct);
			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// The transaction id is the whole receipt string and the price tier is the product's
		/// definition id.
		/// </summary>
		private void ResolveSuccessfulPurchase(Product purchasedProduct) {
			if (_purchaseRequest != null && _purchaseRequest.Callback != null) {
				_purchaseRequest.Callback(new StoreIntegrationPurchaseComplete {
						Success = true,
						Product = purchasedProduct,
						TransactionId = purchasedProduct.receipt,
						PriceTier = purchasedProduct.definition.id,
						Request = _purchaseRequest
					});
			}
		}

		private void ResolvePendingPurchase(Product purchasedProduct) {
			// Find price reference.
			GIExternalPriceReferences priceReference = this.GetPriceReference(purchasedProduct.definition.storeSpecificId);
			if (priceReference == null) {
				return;
			}
			// Resolve sku label.
			SkuLabelAndUsdAmount productIdLabel;
			if (!priceReference.TryGetPriceProductId(_storeType, out productIdLabel)) {
				return;
			}
			// Find containing store.
			GITransactionProduct product = this.GetTransactionProduct(productIdLabel);
			if (product == null) {
				return;
			}
			GIStoreEntity containingStore = this.GetStoreContaining(product);
			if (containingStore == null) {
				return;
			}
			string receiptString = purchasedProduct.receipt;
			// Local price in hundredths, with the cast truncating the rest. For example, 4.99
			// gives 499 and 0.999 gives 99.
			int localCurrencyAmount = (int)(purchasedProduct.metadata.localizedPrice * 100m);
			string isoCurrencyCode = purchasedProduct.metadata.isoCurrencyCode;
			string storeId = containingStore.Id;
			int storeVersion = containingStore.Version;
			string skuLabel = productIdLabel.SkuLabel;
			int usdAmount = productIdLabel.UsdAmount;
			// Resolve pending purchase.
			ConfirmPurchaseInfo confirmInfo = new ConfirmPurchaseInfo {
					ExternalPurchaseReceipt = receiptString,
					LocalCurrencyName = isoCurrencyCode,
					LocalCurrencyAmount = localCurrencyAmount,
					StoreId = storeId,
					StoreVersion = storeVersion,
					ProductSku = skuLabel,
					UsdAmount = usdAmount
				};
			// If the store service reports success, the same product is confirmed with the
			// controller. Otherwise it stays pending.
			_storeService.ConfirmPendingPurchaseTransactionProduct(confirmInfo, success => this.OnFinishPendingPurchase(purchasedProduct, success));
		}

		private void OnFinishPendingPurchase(Product product, bool success) {
			if (success) {
				_storeController.ConfirmPendingPurchase(product);
			}
		}

		/// <summary>
		/// Returns the first reference whose SKU label for _storeType equals skuLabel by ordinal
		/// comparison. Each reference is indexed without a presence check.
		/// </summary>
		private GIExternalPriceReferences GetPriceReference(string skuLabel) {
			List<GIExternalPriceReferences> priceReferences = new List<GIExternalPriceReferences>();
			_giService.GetGameItemsByType(priceReferences, GameItemType.ExternalPriceReferences);
			foreach (GIExternalPriceReferences priceReference in priceReferences) {
				if (string.Equals(priceReference.ExternalPriceReferenceDict[_storeType].SkuLabel, skuLabel)) {
					return priceReference;
				}
			}
			return null;
		}

		private GITransactionProduct GetTransactionProduct(SkuLabelAndUsdAmount skuLabelAndUsdAmount) {
			List<GITransactionProduct> transactionProducts = new List<GITransactionProduct>();
			_giService.GetGameItemsByType(transactionProducts, GameItemType.TransactionProduct);
			foreach (GITransactionProduct product in transactionProducts) {
				// Products whose reference is missing or has no entry for this store are skipped
				// rather than failing.
				GIExternalPriceReferences priceReference = _giService.GetGameItemById<GIExternalPriceReferences>(product.PriceReference, GameItemType.ExternalPriceReferences);
				if (priceReference == null) {
					continue;
				}
				if (!priceReference.ExternalPriceReferenceDict.ContainsKey(_storeType)) {
					continue;
				}
				if (string.Equals(priceReference.ExternalPriceReferenceDict[_storeType].SkuLabel, skuLabelAndUsdAmount.SkuLabel, StringComparison.Ordinal)) {
					return product;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first store, in service order, that has any product reference whose model id
		/// equals the transaction product's id.
		/// </summary>
		private GIStoreEntity GetStoreContaining(GITransactionProduct giTransactionProduct) {
			List<GIStoreEntity> stores = new List<GIStoreEntity>();
			_giService.GetGameItemsByType(stores, GameItemType.Store);
			foreach (GIStoreEntity giStore in stores) {
				foreach (GIItemReferenceGroup group in giStore.ProductReferenceGroups) {
					foreach (ProductReference reference in group.ItemReferences) {
						if (string.Equals(reference.ModelReferenceId, giTransactionProduct.Id, StringComparison.Ordinal)) {
							return giStore;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The failure reason becomes a message. A held request gets a failed completion through
		/// its callback, and with no request the product takes the pending-failure path.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
			string error;
			switch (failureReason) {
				case PurchaseFailureReason.PurchasingUnavailable:
					error = "Purchasing Unavailable.";
					break;
				case PurchaseFailureReason.ExistingPurchasePending:
					error = "Couldn't purchase item. Existing purchase pending.";
					break;
				case PurchaseFailureReason.ProductUnavailable:
					error = "Product Unavailable";
					break;
				case PurchaseFailureReason.SignatureInvalid:
					error = "Signature Invalid";
					break;
				case PurchaseFailureReason.UserCancelled:
					error = "User cancelled.";
					break;
				case PurchaseFailureReason.PaymentDeclined:
					error = "Payment declined.";
					break;
				default:
					error = "Unknown Error.";
					break;
			}
			if (_purchaseRequest == null) {
				this.ResolveFailedPendingPurchase(product);
			} else if (_purchaseRequest.Callback != null) {
				_purchaseRequest.Callback(new StoreIntegrationPurchaseComplete {
						Success = false,
						ErrorMessage = error,
						PriceTier = product.definition.id,
						Request = _purchaseRequest
					});
			}
		}

		private void ResolveFailedPendingPurchase(Product failedProduct) {
			// Passes the store-specific id straight to GetGameItemById instead of matching SKU
			// labels as ResolvePendingPurchase does.
			GIExternalPriceReferences priceReference = _giService.GetGameItemById<GIExternalPriceReferences>(failedProduct.definition.storeSpecificId, GameItemType.ExternalPriceReferences);
			if (priceReference == null) {
				return;
			}
			SkuLabelAndUsdAmount productIdLabel;
			if (!priceReference.TryGetPriceProductId(_storeType, out productIdLabel)) {
				return;
			}
			GITransactionProduct product = this.GetTransactionProduct(productIdLabel);
			if (product == null) {
				return;
			}
			GIStoreEntity containingStore = this.GetStoreContaining(product);
			if (containingStore == null) {
				return;
			}
			int localCurrencyAmount = (int)(failedProduct.metadata.localizedPrice * 100m);
			string isoCurrencyCode = failedProduct.metadata.isoCurrencyCode;
			string storeId = containingStore.Id;
			int storeVersion = containingStore.Version;
			string skuLabel = productIdLabel.SkuLabel;
			int usdAmount = productIdLabel.UsdAmount;
			// Same report as a pending success but with an empty receipt. A successful reply still
			// calls ConfirmPendingPurchase on the failed product through OnFinishPendingPurchase.
			ConfirmPurchaseInfo confirmInfo = new ConfirmPurchaseInfo {
				ExternalPurchaseReceipt = string.Empty,
				LocalCurrencyName = isoCurrencyCode,
				LocalCurrencyAmount = localCurrencyAmount,
				StoreId = storeId,
				StoreVersion = storeVersion,
				ProductSku = skuLabel,
				UsdAmount = usdAmount
			};
			_storeService.ConfirmPendingPurchaseTransactionProduct(confirmInfo, success => this.OnFinishPendingPurchase(failedProduct, success));
		}

		/// <summary>
		/// Called by Unity IAP once initialization succeeds, and only then is the controller
		/// available.
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			this._storeController = controller;
			this.IsInitialized = true;
		}
	}

	/// <summary>
	/// Product is the price reference whose SKU for the current store is bought. If Callback is
	/// null, the outcome is not delivered.
	/// </summary>
	public class StoreIntegrationPurchaseRequest {
		public StoreIntegrationPurchaseRequest() {}
		public GIExternalPriceReferences Product { get; set; }

		public Action<StoreIntegrationPurchaseComplete> Callback { get; set; }
	}

	/// <summary>
	/// On success TransactionId holds the receipt and Product the purchased product. On failure
	/// ErrorMessage is set and those two stay null.
	/// </summary>
	public class StoreIntegrationPurchaseComplete {
		public StoreIntegrationPurchaseComplete() {}
		public StoreIntegrationPurchaseRequest Request { get; set; }
		public bool Success { get; set; }
		public string TransactionId { get; set; }
		public string ErrorMessage { get; set; }
		public string PriceTier { get; set; }
		public Product Product { get; set; }
	}
}
