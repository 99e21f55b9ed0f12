/*
 * Client models for the response to a store conversion purchase. The response constructor sets
 * Success from whether the transport result code is SUCCESS, maps the code with From(), wraps the
 * transport log, and sets GenericCode to 0. PurchaseConversionLog copies the id, product and state
 * and converts the payment, purchased and reward entries into game item types. The parameterless
 * constructors let callers fill the properties by hand.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Conversion;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Store.Conversion;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
    public class PurchaseConversionProductResult
    {
        public PurchaseConversionProductResult()
        {
        }

        public PurchaseConversionProductResult(TPurchaseConversionProductResponse response)
        {
            Success = response.Result.Code == global::Pepe.Client.Services.Transport.Store.TEPurchaseProductResultCode.SUCCESS;
            Code = response.Result.Code.From();
            Log = new PurchaseConversionLog(response.Result.StorePurchaseConversionLog);
            GenericCode = 0;
        }

        public bool Success { get; set; }
        public EPurchaseProductResultCode Code { get; set; }
        public PurchaseConversionLog Log { get; set; }
        public int GenericCode { get; set; }
        /// <summary>
        /// The response constructor never sets this, so it keeps its default unless assigned
        /// elsewhere.
        /// </summary>
        public TECustomErrorType CustomError { get; set; }
    }
    
    public class PurchaseConversionLog
    {
        public PurchaseConversionLog()
        {
        }

        public PurchaseConversionLog(TStorePurchaseConversionLog log)
        {
            Id = log.Id;
            ProductId = log.ProductIdentifier;
            ProcessLogItems(log.StorePurchaseConversionLogItems);
            State = log.StorePurchaseLogState.From();
        }

        public string Id { get; set; }
        public string ProductId { get; set; }
        public EStorePurchaseLogState State { get; set; }
        public List<GIQuantifiedGameItemReference> PaymentItems { get; set; }
        public List<GIQuantifiedGameItemReference> PurchasedItems { get; set; }
        public List<GIItemDropEntity> RewardedItems { get; set; }

        private void ProcessLogItems(TStorePurchaseConversionLogItems items)
        {
            // When the items block is missing, all three lists stay null rather than empty.
            if (items == null) return;
            PaymentItems = items.PaymentItems.Select((item) => new GIQuantifiedGameItemReference(item)).ToList();
            PurchasedItems = items.PurchasedItems.Select((item) => new GIQuantifiedGameItemReference(item)).ToList();
            RewardedItems = items.RewardedItems.Select((item) => new GIItemDropEntity(item)).ToList();
        }
    }
}
