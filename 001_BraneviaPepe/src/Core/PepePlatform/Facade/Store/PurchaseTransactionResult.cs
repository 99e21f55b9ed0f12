/*
 * Holds one store purchase's store, product and price references with its service, mobile and
 * finishing results; Success is true only when all three report success.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Store;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Store
{
    public class PurchaseTransactionResult
    {
        public PlayerItemStore Store;
        public GITransactionProduct Product;
        public GIExternalPriceReferences PriceReferences;

        public PurchaseTransactionProductResult ServiceResult;
        public PurchaseTransactionProductResult ServiceFinishResult;
        public MobilePurchase MobilePurchaseResult;

        public bool Success => ServiceResult != null && ServiceResult.Success && MobilePurchaseResult.Success && ServiceFinishResult != null && ServiceFinishResult.Success;
    }
}
