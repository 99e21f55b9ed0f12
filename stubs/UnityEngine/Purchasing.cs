// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in. It initializes with the products it was given and answers every purchase unpaid (failed).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0
    }

    public enum AndroidStore
    {
        GooglePlay = 0,
        AmazonAppStore = 1,
        NotSpecified = 5
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        Unknown = 7
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public bool enabled => true;
    }

    /// <summary>No store gave a price: every product is listed at 0.00 USD under its own id.</summary>
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("$0.00", definition.id, "", "USD", 0m);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(List<Product> products) { this.products = products; }

        public Product[] all => products.ToArray();
        public HashSet<Product> set => new HashSet<Product>(products);
        public Product WithStoreSpecificID(string id) => products.Find(p => p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface ITransactionHistoryExtensions : IStoreExtension
    {
        PurchaseFailureDescription GetLastPurchaseFailureDescription();
        StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode();
    }

    public enum StoreSpecificPurchaseErrorCode
    {
        Unknown = 0
    }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId;
            this.reason = reason;
            this.message = message;
        }

        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;

        /// <summary>
        /// This stub always reports NotSpecified, whereas Unity reports the Android store that the
        /// build is set up for.
        /// </summary>
        public AndroidStore androidStore => AndroidStore.NotSpecified;
    }

    public class ConfigurationBuilder
    {
        readonly HashSet<ProductDefinition> definitions = new HashSet<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// The modules are ignored here, so nothing store-specific is configured, whereas Unity
        /// builds the configuration from the given modules.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public HashSet<ProductDefinition> products => definitions;

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // ProductDefinition here does not override equality, so adding the same id twice keeps
            // two definitions and yields two products, whereas Unity compares definitions by id
            // and keeps only one.
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The stand-in's own switch, for tests only: when true, a purchase is paid (ProcessPurchase with a receipt)
        /// instead of failing with PaymentDeclined. EngineLoop.Reset sets it back to false.</summary>
        public static bool TestPurchasesArePaid { get; set; }

        /// <summary>Answers on the next frame: OnInitialized with the builder's products, or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition d in builder.products) products.Add(new Product(d));
            EngineLoop.Post(() =>
            {
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                {
                    var controller = new StoreController(listener, products);
                    listener.OnInitialized(controller, new ExtensionProvider(controller));
                }
            });
        }

        sealed class StoreController : IStoreController, ITransactionHistoryExtensions
        {
            readonly IStoreListener listener;
            readonly List<Product> pending = new List<Product>();
            PurchaseFailureDescription lastFailure;

            public StoreController(IStoreListener listener, List<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId) => InitiatePurchase(Array.Find(products.all, p => p.definition.id == productId));

            public void InitiatePurchase(Product product)
            {
                EngineLoop.Post(() =>
                {
                    if (product == null)
                    {
                        Fail(null, PurchaseFailureReason.ProductUnavailable);
                        return;
                    }
                    if (pending.Contains(product))
                    {
                        Fail(product, PurchaseFailureReason.ExistingPurchasePending);
                        return;
                    }
                    if (!TestPurchasesArePaid)
                    {
                        Fail(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    product.transactionID = Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
                });
            }

            void Fail(Product product, PurchaseFailureReason reason)
            {
                // Every failure reason gets this same fixed message, whereas Unity passes on a
                // message from the store.
                lastFailure = new PurchaseFailureDescription(product?.definition.id, reason, "Billing stand-in: the purchase is not paid.");
                listener.OnPurchaseFailed(product, reason);
            }

            public void ConfirmPendingPurchase(Product product) => pending.Remove(product);

            public PurchaseFailureDescription GetLastPurchaseFailureDescription() => lastFailure;

            /// <summary>
            /// This stub always gives Unknown, whereas Unity reports the code the store returned
            /// for the last failure.
            /// </summary>
            public StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode() => StoreSpecificPurchaseErrorCode.Unknown;
        }

        sealed class ExtensionProvider : IExtensionProvider, IAppleExtensions
        {
            readonly StoreController controller;

            public ExtensionProvider(StoreController controller) { this.controller = controller; }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T ext) return ext;
                if (controller is T history) return history;
                return default;
            }

            /// <summary>Nothing is ever deferred here.</summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension
    {
    }

    public interface IPurchasingModule
    {
    }
}
