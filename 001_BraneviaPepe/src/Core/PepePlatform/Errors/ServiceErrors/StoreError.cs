/*
 * A store service error built from a purchase result code. Its ErrorCode is always -2, and Message
 * holds the error message key looked up once for that result, at construction.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Store;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class StoreError : BaseServiceError
    {
        public StoreError(EServiceErrorGroup service, EPurchaseProductResultCode purchaseProductResult) 
            : base(-2, service)
        {
            PurchaseProductResult = purchaseProductResult;
            Message = EPurchaseProductResultCodeUtils.GetErrorMessageKey(PurchaseProductResult);
        }

        public EPurchaseProductResultCode PurchaseProductResult { get; private set; }

        public string Message { get; private set; }
    }
}
