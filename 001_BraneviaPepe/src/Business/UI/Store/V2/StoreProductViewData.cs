/*
 * Holds the display and behaviour data for one store product tile, with its purchase checks
 * supplied as delegates, and decides how the tile should refresh when its data is replaced.
 * CompareWith returns FadeOut when the product identity changes, Instant when only purchase count,
 * material amount or notification value changes, and None otherwise. Other fields, such as name or
 * prices, never affect that result. ProductTypeToString maps the three handled product types to
 * their enum names.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.Store.V2
{
    public class StoreProductViewData : IGenericResultComparer<StoreProductViewData, EDataRefreshType>
    {
        // Product
        public string StoreId;
        public string StoreProductId;

        public string BackgroundAssetPath;
        public string MainIconAssetPath;
        public string MainIconUrl;
        public string Name;

        public string ItemName;
        public string Description;

        public StoreProductType ProductType;

        // Cost
        public GIBaseItem CostItem;
        /// <summary>
        /// Amounts are kept as ready-to-display strings, not numbers.
        /// </summary>
        public string CostAmount;

        // Value
        public GIBaseItem RewardItem;
        public string RewardAmount;

        // Notification
        public int NotificationValue;

        // Functions
        public Func<bool> CanPurchaseFunc;
        public Func<Action, bool> PurchaseProductAction;

        // Original price
        public string OriginalPrice;

        // Available Purchases
        public bool IsLimitedPurchase;
        public int RemainingPurchases;

        // Materials
        public int CurrentMaterialAmount;

        // Badges
        public string BadgeAssetPath;
        public string BadgeText;

        // Ribbon
        public string RibbonAssetPath;
        public string RibbonText;

        // Offers
        public Func<int> GetOfferRemainingTimeFunc;

        // Characters
        public int AmountOwned;
        public int MaxPossibleAmountOwned;
        public bool IsUnlockedCharacter;
        public bool IsMaxQualityCharacter;

        // Preview
        public int CharacterQuality;

        public EDataRefreshType CompareWith(StoreProductViewData other)
        {
            // A null other or a different product id counts as a new product; String.Equals treats
            // two null ids as equal.
            if (other == null || !String.Equals(StoreProductId, other.StoreProductId))
            {
                return EDataRefreshType.FadeOut;
            }

            // Example: same product id with RemainingPurchases 3 before and 2 now gives Instant,
            // even if nothing else changed.
            if (RemainingPurchases != other.RemainingPurchases || CurrentMaterialAmount != other.CurrentMaterialAmount)
            {
                return EDataRefreshType.Instant;
            }

            if (NotificationValue != other.NotificationValue)
            {
                return EDataRefreshType.Instant;
            }

            return EDataRefreshType.None;
        }

        public static string ProductTypeToString(StoreProductType producttype)
        {
            switch (producttype)
            {
                case StoreProductType.ConversionProduct:
                    return "ConversionProduct";
                case StoreProductType.TransactionProduct:
                    return "TransactionProduct";
                case StoreProductType.OfferwallProduct:
                    return "OfferwallProduct";
                default:
                    UnityEngine.Debug.LogWarning("Unknown StoreProductType");
                    // Unhandled types log a warning and yield an empty string instead of throwing.
                    return String.Empty;
            }
        }
    }
}
