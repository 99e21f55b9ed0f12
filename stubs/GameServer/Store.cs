// Stand-in for the game's server: the store (products bought with the game's currencies, real-money products bought in
// the app store), what a product gives, and the reward of a watched video ad.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pepe.Client.Services.Service.Ads;
using Pepe.Client.Services.Service.InfoButton;
using Pepe.Client.Services.Service.Store;
using Pepe.Client.Services.Transport.Ads;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.External;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Conversion;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Transaction;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.InfoButton;
using Pepe.Client.Services.Transport.InfoButton.Hash;
using Pepe.Client.Services.Transport.Store;
using Pepe.Client.Services.Transport.Store.Conversion;
using Pepe.Client.Services.Transport.Store.Transaction;

namespace GameServer
{
    /// <summary>
    /// A conversion product is paid with the player's items (the first step of its payment curve) and gives its
    /// purchased items and its reward. A transaction product is bought in three steps: Start makes the purchase log,
    /// the app store takes the payment and hands the game a receipt, Finish checks the log and the receipt and gives
    /// the product. There is no app store to verify a receipt with: one is taken when it is the app store's receipt
    /// (its transaction id) and its transaction has not been delivered before. Every answer carries the purchase's
    /// log, which the client reads, with the result code.
    /// </summary>
    public static class Store
    {
        public static void Register(Server server)
        {
            server.Handle<PurchaseConversionProduct>(call => new TPurchaseConversionProductResponse
            {
                Result = Convert(call, call.Get<TPurchaseConversionProductRequest>().ConversionProductId)
            });

            server.Handle<StartPurchaseTransactionProduct>(call =>
            {
                string productId = call.Get<TStartPurchaseTransactionProductRequest>().TransactionProductId;
                var log = Log(productId);
                if (Models.GameItem<TTransactionProduct>(call.Server.Content, productId) == null) return Start(TEPurchaseProductResultCode.ERROR_RETRIEVING_PRODUCT, log);
                log.StorePurchaseLogState = TEStorePurchaseLogState.REQUESTED;
                call.Player.PurchaseLogs.Add(log);
                return Start(TEPurchaseProductResultCode.SUCCESS, log);
            });

            server.Handle<FinishPurchaseTransactionProduct>(call =>
            {
                var request = call.Get<TFinishPurchaseTransactionProductRequest>();
                TStorePurchaseTransactionLog log = call.Player.PurchaseLogs.Find(l => l.Id == request.StorePurchaseTransactionLogId);
                if (log == null) return Finish(TEPurchaseProductResultCode.ERROR_RETRIEVING_STORE_PURCHASE_LOG, Log(null));
                if (log.StorePurchaseLogState != TEStorePurchaseLogState.REQUESTED) return Finish(TEPurchaseProductResultCode.ERROR_INVALID_STORE_PURCHASE_LOG_STATE, log);
                return Finish(Deliver(call, log, request.ExternalStoreReceipt), log);
            });

            // A purchase the app store hands the game again after a restart: the product is the one its SKU is sold under.
            server.Handle<FinishPurchaseTransactionProductWithSku>(call =>
            {
                var request = call.Get<TFinishPurchaseTransactionProductWithSkuRequest>();
                TExternalPriceReferences price = Models.GameItems(call.Server.Content).OfType<TExternalPriceReferences>()
                    .FirstOrDefault(p => p.ExternalPriceReferencesMap.Values.Any(s => s.SkuLabel == request.ProductSku));
                TTransactionProduct product = price == null ? null : Models.GameItems(call.Server.Content).OfType<TTransactionProduct>().FirstOrDefault(p => p.PriceReference == price.Id);
                var log = Log(product == null ? null : product.Id);
                if (product == null) return Finish(TEPurchaseProductResultCode.ERROR_INVALID_EXTERNAL_PRICE_REFERENCE, log);
                string transaction = Transaction(request.ExternalStoreReceipt);
                if (transaction != null && call.Player.Receipts.Contains(transaction)) return Finish(TEPurchaseProductResultCode.ProductAlreadyPurchased, log);
                call.Player.PurchaseLogs.Add(log);
                return Finish(Deliver(call, log, request.ExternalStoreReceipt), log);
            });

            // What a product gives: its purchased items, then its reward's items.
            server.Handle<GetProductRewardInfo>(call =>
            {
                string productId = call.Get<TGetProductRewardInfoRequest>().ProductIdentifier;
                object product = Models.GameItem(call.Server.Content, productId);
                if (!(product is TConversionProduct || product is TTransactionProduct)) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no product " + productId);
                List<TRewardItem> given = Models.Get<List<TQuantifiedGameItemReference>>(product, "PurchasedItems")
                    .Select(i => new TRewardItem { GameItemId = i.ItemIdentifier, Min = i.ItemAmount, Max = i.ItemAmount, Weight = 1 }).ToList();
                return new TGetRewardInfoResponse { Info = Gacha.RewardInfo(call.Server.Content, Models.Get<string>(product, "RewardReference"), i => false, given) };
            });

            // A video ad watched to its end: each advertising product gives its reward, the reward named reward_<product id>.
            server.Handle<ClaimAdRewards>(call =>
            {
                var drops = new List<TItemDrop>();
                foreach (TAdvertisingProduct product in Models.GameItems(call.Server.Content).OfType<TAdvertisingProduct>())
                {
                    drops.AddRange(Models.GiveReward(call, "reward_" + product.Id));
                }

                if (drops.Count == 0) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no ad reward to claim");
                return new TClaimAdRewardsResponse { ModifiedItems = drops };
            });
        }

        /// <summary>Pays the conversion product with the player's items and gives it; too few items refuse it, nothing taken.</summary>
        private static TPurchaseConversionProductResult Convert(Call call, string productId)
        {
            TConversionProduct product = Models.GameItem<TConversionProduct>(call.Server.Content, productId);
            var log = new TStorePurchaseConversionLog
            {
                Id = "pcl_" + Guid.NewGuid().ToString("N").Substring(0, 12),
                ProductIdentifier = productId,
                StorePurchaseLogState = TEStorePurchaseLogState.FAILED,
                StorePurchaseConversionLogItems = new TStorePurchaseConversionLogItems
                {
                    PaymentItems = new List<TQuantifiedGameItemReference>(),
                    PurchasedItems = new List<TQuantifiedGameItemReference>(),
                    RewardedItems = new List<TItemDrop>()
                }
            };
            call.Player.ConversionLogs.Add(log);
            var result = new TPurchaseConversionProductResult { Code = TEPurchaseProductResultCode.ERROR_RETRIEVING_PRODUCT, StorePurchaseConversionLog = log };
            if (product == null) return result;
            var curve = product.PaymentItemsCurve.PaymentItems;
            List<TQuantifiedGameItemReference> price = curve.Count == 0 ? new List<TQuantifiedGameItemReference>() : curve[curve.Keys.Min()];
            result.Code = TEPurchaseProductResultCode.ERROR_EXECUTING_CONVERSION_NOT_ENOUGH_ITEMS;
            if (price.Any(p => Models.Quantity(call.Player, p.ItemIdentifier) < p.ItemAmount)) return result;
            foreach (TQuantifiedGameItemReference payment in price) Models.Take(call, payment.ItemIdentifier, payment.ItemAmount);
            foreach (TQuantifiedGameItemReference item in product.PurchasedItems) Models.Give(call, item.ItemIdentifier, item.ItemAmount);
            log.StorePurchaseConversionLogItems.PaymentItems = price;
            log.StorePurchaseConversionLogItems.PurchasedItems = product.PurchasedItems;
            log.StorePurchaseConversionLogItems.RewardedItems = Models.GiveReward(call, product.RewardReference);
            log.StorePurchaseLogState = TEStorePurchaseLogState.DELIVERED;
            result.Code = TEPurchaseProductResultCode.SUCCESS;
            return result;
        }

        /// <summary>Gives the logged product for the receipt, once per transaction; a receipt that is none refuses it.</summary>
        private static TEPurchaseProductResultCode Deliver(Call call, TStorePurchaseTransactionLog log, string receipt)
        {
            string transaction = Transaction(receipt);
            if (transaction == null || call.Player.Receipts.Contains(transaction))
            {
                log.StorePurchaseLogState = TEStorePurchaseLogState.FAILED;
                return TEPurchaseProductResultCode.ERROR_INVALID_EXTERNAL_PURCHASE_RECEIPT;
            }

            TTransactionProduct product = Models.GameItem<TTransactionProduct>(call.Server.Content, log.ProductIdentifier);
            call.Player.Receipts.Add(transaction);
            foreach (TQuantifiedGameItemReference item in product.PurchasedItems) Models.Give(call, item.ItemIdentifier, item.ItemAmount);
            log.StorePurchaseTransactionLogItems = new TStorePurchaseTransactionLogItems
            {
                PurchasedItems = product.PurchasedItems,
                RewardedItems = Models.GiveReward(call, product.RewardReference)
            };
            log.StorePurchaseLogState = TEStorePurchaseLogState.DELIVERED;
            return TEPurchaseProductResultCode.SUCCESS;
        }

        /// <summary>The transaction id of an app store's receipt (Unity IAP's receipt: Store, TransactionID, Payload); null for anything else.</summary>
        private static string Transaction(string receipt)
        {
            try
            {
                string transaction = (string)JObject.Parse(receipt ?? "")["TransactionID"];
                return string.IsNullOrEmpty(transaction) ? null : transaction;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// A new purchase log of the product, failed until it goes on; bought in the app store of the game's Android
        /// build, which the game buys from on every device but an iPhone.
        /// </summary>
        private static TStorePurchaseTransactionLog Log(string productId)
        {
            return new TStorePurchaseTransactionLog
            {
                Id = "ptl_" + Guid.NewGuid().ToString("N").Substring(0, 12),
                ProductIdentifier = productId,
                StorePurchaseLogState = TEStorePurchaseLogState.FAILED,
                ExternalStoreType = TEExternalStoreType.GOOGLE_APP_STORE
            };
        }

        private static TStartPurchaseTransactionProductResponse Start(TEPurchaseProductResultCode code, TStorePurchaseTransactionLog log)
        {
            return new TStartPurchaseTransactionProductResponse { Result = new TPurchaseTransactionProductResult { Code = code, StorePurchaseTransactionLog = log } };
        }

        private static TFinishPurchaseTransactionProductResponse Finish(TEPurchaseProductResultCode code, TStorePurchaseTransactionLog log)
        {
            return new TFinishPurchaseTransactionProductResponse { Result = new TPurchaseTransactionProductResult { Code = code, StorePurchaseTransactionLog = log } };
        }
    }
}
