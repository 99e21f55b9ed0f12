/*
 * Client models for the start and finish purchase-transaction calls. A server result sets Success
 * from whether its code is SUCCESS, maps that code with From(), wraps the transaction log, and
 * leaves GenericCode at 0. An ErrorResponse instead gives Success false and copies the error code
 * into GenericCode. TransactionProductLog copies the id, product, state and external store type,
 * and converts the purchased and rewarded entries into game item types when the items block
 * exists.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Transaction;
using Pepe.Client.Services.Transport.Store.Transaction;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
    public class PurchaseTransactionProductResult
    {
        /// <summary>
        /// Code and Log keep their defaults here, so Log is null on this path and GenericCode
        /// carries the failure.
        /// </summary>
        public PurchaseTransactionProductResult(ErrorResponse response)
        {
            Success = false;
            GenericCode = response.Code;
        }   
        
        public PurchaseTransactionProductResult(TStartPurchaseTransactionProductResponse response)
        {
            Success = response.Result.Code == global::Pepe.Client.Services.Transport.Store.TEPurchaseProductResultCode.SUCCESS;
            Code = response.Result.Code.From();
            Log = new TransactionProductLog(response.Result.StorePurchaseTransactionLog);
            GenericCode = 0;
        }
        
        /// <summary>
        /// Mapped the same way as the start response.
        /// </summary>
        public PurchaseTransactionProductResult(TFinishPurchaseTransactionProductResponse response)
        {
            Success = response.Result.Code == global::Pepe.Client.Services.Transport.Store.TEPurchaseProductResultCode.SUCCESS;
            Code = response.Result.Code.From();
            Log = new TransactionProductLog(response.Result.StorePurchaseTransactionLog);
            GenericCode = 0;
        }

        public bool Success { get; set; }
        public EPurchaseProductResultCode Code { get; set; }
        public int GenericCode { get; set; }
        public TransactionProductLog Log { get; set; }
    }
    
    public class TransactionProductLog
    {
        public TransactionProductLog()
        {
        }

        public TransactionProductLog(TStorePurchaseTransactionLog log)
        {
            Id = log.Id;
            ProductId = log.ProductIdentifier;
            State = log.StorePurchaseLogState.From();
            ExternalStoreType = log.ExternalStoreType.From();
            
            // Without an items block, both PurchasedItems and RewardedItems stay null.
            if (log.StorePurchaseTransactionLogItems != null)
            {
                PurchasedItems = log.StorePurchaseTransactionLogItems.PurchasedItems.Select((itemDrop) => new GIQuantifiedGameItemReference(itemDrop)).ToList();
            }
            
            if (log.StorePurchaseTransactionLogItems != null)
            {
                RewardedItems = log.StorePurchaseTransactionLogItems.RewardedItems.Select((itemDrop) => new GIItemDropEntity(itemDrop)).ToList();
            }
        }

        public string Id { get; set; }
        public string ProductId { get; set; }
        public EStorePurchaseLogState State { get; set; }
        public EExternalStoreType ExternalStoreType { get; set; }
        public List<GIQuantifiedGameItemReference> PurchasedItems { get; set; }
        public List<GIItemDropEntity> RewardedItems { get; set; }
    }
}
