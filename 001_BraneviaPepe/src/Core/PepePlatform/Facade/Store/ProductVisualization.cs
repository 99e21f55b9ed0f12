/*
 * Turns a StoreProduct into a ProductVisualization, the strings, sprites and flags a store card
 * displays. The factory loads the conversion and transaction product configurations once at
 * construction and resolves the localization service then too. BuildVisualization reads the
 * background from the product's asset map, localizes name and description, and derives cost,
 * reward amount and icons from the base product's type: conversion products pay with game items
 * from their payment curve, transaction products are priced by the store facade.
 */
using System;
using System.Linq;
using Branevia.Pepe.Common.AssetFacade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI;
using JetBrains.Annotations;
using Branevia.Pepe.Common.Localization;
using UnityEngine;
using Debug = Branevia.Util.DebugLog;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Store
{
    /// <summary>
    /// Plain data holder filled by ProductVisualizationFactory.BuildVisualization; it does no work
    /// of its own.
    /// </summary>
    public class ProductVisualization
    {        
        public ProductVisualization() { }
        public GIBaseProduct Product { get; set; }

        public Material Background { get; set; }
        public string Name { get; set; }
        public string RewardAmount { get; set; }
        public Sprite RewardAmountIcon { get; set; }
        public bool ShowCostIcon { get; set; }
        public Sprite CostIcon { get; set; }
        public string Cost { get; set; }
        public string Description { get; set; }
        
        public bool IsTransactionProduct { get; set; }
        public bool IsFree { get; set; }
    }

    /// <summary>
    /// Builds store product cards; both product configurations must load from Resources or
    /// construction throws.
    /// </summary>
    public class ProductVisualizationFactory
    {
        private StoreProductConfiguration _conversionProductCfg;
        private StoreProductConfiguration _transactionProductCfg;
        private readonly StoreFacade _storeFacade;
        private readonly AssetFacade _assetFacade;
        /// <summary>
        /// Resolved once here, so every card built by this factory uses the same localization
        /// service.
        /// </summary>
        private LocalizationService _localizationService;

        public ProductVisualizationFactory([NotNull] StoreFacade storeFacade, [NotNull]AssetFacade assetFacade, [NotNull] GameItemFacade itemFacade)
        {
            _storeFacade = storeFacade;
            _assetFacade = assetFacade;

            _conversionProductCfg = Resources.Load<StoreProductConfiguration>(StoreProductConfiguration.ConversionPath);
            _transactionProductCfg = Resources.Load<StoreProductConfiguration>(StoreProductConfiguration.TransactionPath);

            if (_conversionProductCfg == null)
            {
                throw new Exception("Couldn't load StoreProductConfiguration for conversion products.");
            }

            if (_transactionProductCfg == null)
            {
                throw new Exception("Couldn't load StoreProductConfiguration for transaction products.");
            }

            _localizationService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
        }
        
        /// <summary>
        /// Background stays null when the product has no background asset or the mapped asset is
        /// not a Material.
        /// </summary>
        public ProductVisualization BuildVisualization(StoreProduct product)
        {
            Material backgroundMat = null;
            string backgroundIdentifier;
            // Only the Background entry of the asset map is read.
            if (product.AssetsMap.TryGetValue(EAssetType.Background, out backgroundIdentifier))
            {
                backgroundMat = _assetFacade.GetMappedAssetById(backgroundIdentifier) as Material;
            }

            // Null or empty descriptions skip localization and become an empty string, so the
            // Replace below never sees null.
            string descriptionLocalized = string.IsNullOrEmpty(product.Description)
                ? string.Empty
                : _localizationService.Localize(product.Description);
            // Turns literal backslash-n sequences in localized text into real line breaks.
            descriptionLocalized = descriptionLocalized.Replace("\\n", "\n");

            GIQuantifiedGameItemReference paymentItem = null;

            if (product.BaseProduct is GIConversionProduct)
            {
                // Only conversion products have a payment item; for others it stays null and
                // IsFree is false.
                paymentItem = GetFirstPaymentItem(product.BaseProduct as GIConversionProduct);
            }

            // The base product is dereferenced throughout, so one must be set. Example for IsFree:
            // a conversion product whose first payment amount is 0 gets IsFree true and Cost "0";
            // amount 50 is not free, and a conversion product with no payment item is never free.
            return new ProductVisualization
            {
                Product = product.BaseProduct,
                Name = _localizationService.Localize(product.BaseProduct.Name),
                Background = backgroundMat,
                RewardAmount = GetRewardAmount(product.BaseProduct),
                RewardAmountIcon = GetRewardAmountIcon(product.BaseProduct),
                ShowCostIcon = product.BaseProduct is GIConversionProduct,
                CostIcon = GetCostIcon(product.BaseProduct as GIConversionProduct),
                Cost = GetCost(product.BaseProduct),
                Description = descriptionLocalized,
                IsTransactionProduct = product.BaseProduct is GITransactionProduct,
                IsFree = product.BaseProduct is GIConversionProduct &&
                         (paymentItem != null && paymentItem.Amount <= 0)
            };
        }

        /// <summary>
        /// Returns the first entry of whichever curve step the dictionary enumerates first, or null
        /// when there are no steps or the first step is empty.
        /// </summary>
        private GIQuantifiedGameItemReference GetFirstPaymentItem(GIConversionProduct conversionProduct)
        {
            foreach (var pis in conversionProduct.PaymentItemCurve.PaymentItems)
            {
                // Returns inside the loop, so only one step is looked at; an empty first step
                // gives null even when later steps hold items.
                return pis.Value.FirstOrDefault();
            }

            return null;
        }

        private Sprite GetRewardAmountIcon(GIBaseProduct product)
        {
            // Icon of the first purchased item only.
            if (product == null || product.PurchasedItems.Count == 0) return null;

            // Count is above zero here, so FirstOrDefault yields the first element.
            var firstItem = product.PurchasedItems.FirstOrDefault();
            return _assetFacade.GetIconById(firstItem.ItemId);
        }

        private Sprite GetCostIcon(GIConversionProduct product)
        {   
            // A curve with steps whose first step is empty yields no item and so no icon.
            if (product == null || product.PaymentItemCurve.PaymentItems.Count == 0) return null;

            var firstItem = GetFirstPaymentItem(product);
            if (firstItem == null) return null;
            return _assetFacade.GetIconById(firstItem.ItemId);
        }

        /// <summary>
        /// Conversion products show the first payment amount, transaction products the store price;
        /// anything else yields "-1".
        /// </summary>
        private string GetCost(GIBaseProduct product)
        {
            var conversionProduct = product as GIConversionProduct;
            // An empty curve or empty first step falls through; a conversion product is not a
            // transaction product, so it then ends at "-1".
            if (conversionProduct != null && conversionProduct.PaymentItemCurve.PaymentItems.Count > 0)
            {
                var firstItem = GetFirstPaymentItem(conversionProduct);
                // Example: a first payment amount of 500 is shown as "500".
                if (firstItem != null) return firstItem.Amount.ToString();
            }

            var transactionProduct = product as GITransactionProduct;
            if (transactionProduct != null)
            {
                // The displayed price string comes from the store facade.
                return  _storeFacade.GetProductPrice(transactionProduct);
            }
            
            return "-1";
        }

        /// <summary>
        /// Shows only the first purchased item's amount, or "-1" when there is none.
        /// </summary>
        private string GetRewardAmount(GIBaseProduct product)
        {
            if (product == null || product.PurchasedItems.Count == 0) return "-1";

            // Example: a first purchased item amount of 100 gives "100"; other items are not
            // counted.
            return product.PurchasedItems[0].Amount.ToString();
        }
    }
}
