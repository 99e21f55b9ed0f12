// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Battle.StolenCrateHistory;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Prank
{
    /// <summary>
    /// The class and route say "Entry", while the request and response types say
    /// "StolenCrateHistory". The route string follows the class name.
    /// </summary>
    public class GetBankStolenCrateEntry : Request<TGetBankStolenCrateHistoryRequest, TGetBankStolenCrateHistoryResponse, ErrorResponse>
    {
        /// <summary>
        /// Sends the TGetBankStolenCrateHistoryRequest as the body. The callbacks are optional.
        /// </summary>
        public GetBankStolenCrateEntry(TGetBankStolenCrateHistoryRequest request, Action<TGetBankStolenCrateHistoryResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetBankStolenCrateHistoryResponse>> successParsedServiceResponseCallback = null)
            : base("Prank/GetBankStolenCrateEntry", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Follows the same history naming as the bank variant, but uses the distinct types
    /// TGetStolenCrateHistoryRequest and TGetStolenCrateHistoryResponse, so the two classes are not
    /// interchangeable.
    /// </summary>
    public class GetStolenCrateHistory : Request<TGetStolenCrateHistoryRequest, TGetStolenCrateHistoryResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the three callbacks default to null.
        /// </summary>
        public GetStolenCrateHistory(TGetStolenCrateHistoryRequest request, Action<TGetStolenCrateHistoryResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetStolenCrateHistoryResponse>> successParsedServiceResponseCallback = null)
            : base("Prank/GetStolenCrateHistory", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
