// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Store.Conversion;
using Pepe.Client.Services.Transport.Store.Transaction;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Store
{
    /// <summary>
    /// Four store requests, each binding a route under Store/ to its request and reply Thrift types
    /// and forwarding the optional success, error and parsed-reply callbacks to the base Request.
    /// PurchaseConversionProduct has its own request and reply pair.
    /// StartPurchaseTransactionProduct and the two Finish requests have separate routes. The two
    /// Finish variants differ only in request type and route and share
    /// TFinishPurchaseTransactionProductResponse as their reply, so one success handler can serve
    /// both.
    /// </summary>
    public class PurchaseConversionProduct : Request<TPurchaseConversionProductRequest, TPurchaseConversionProductResponse, ErrorResponse>
    {
        public PurchaseConversionProduct(TPurchaseConversionProductRequest request, Action<TPurchaseConversionProductResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TPurchaseConversionProductResponse>> successParsedServiceResponseCallback = null)
            : base("Store/PurchaseConversionProduct", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Its reply type, TStartPurchaseTransactionProductResponse, is distinct from the Finish reply,
    /// so a callback written for one does not fit the other.
    /// </summary>
    public class StartPurchaseTransactionProduct : Request<TStartPurchaseTransactionProductRequest, TStartPurchaseTransactionProductResponse, ErrorResponse>
    {
        public StartPurchaseTransactionProduct(TStartPurchaseTransactionProductRequest request, Action<TStartPurchaseTransactionProductResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TStartPurchaseTransactionProductResponse>> successParsedServiceResponseCallback = null)
            : base("Store/StartPurchaseTransactionProduct", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Pairs with FinishPurchaseTransactionProductWithSku below; only the request type and the
    /// route string tell them apart.
    /// </summary>
    public class FinishPurchaseTransactionProduct : Request<TFinishPurchaseTransactionProductRequest, TFinishPurchaseTransactionProductResponse, ErrorResponse>
    {
        public FinishPurchaseTransactionProduct(TFinishPurchaseTransactionProductRequest request, Action<TFinishPurchaseTransactionProductResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TFinishPurchaseTransactionProductResponse>> successParsedServiceResponseCallback = null)
            : base("Store/FinishPurchaseTransactionProduct", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Sends a TFinishPurchaseTransactionProductWithSkuRequest to its own route but keeps the same
    /// reply type as FinishPurchaseTransactionProduct, so its callbacks take a
    /// TFinishPurchaseTransactionProductResponse.
    /// </summary>
    public class FinishPurchaseTransactionProductWithSku : Request<TFinishPurchaseTransactionProductWithSkuRequest, TFinishPurchaseTransactionProductResponse, ErrorResponse>
    {
        public FinishPurchaseTransactionProductWithSku(TFinishPurchaseTransactionProductWithSkuRequest request, Action<TFinishPurchaseTransactionProductResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TFinishPurchaseTransactionProductResponse>> successParsedServiceResponseCallback = null)
            : base("Store/FinishPurchaseTransactionProductWithSku", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
