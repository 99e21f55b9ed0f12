// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.ReverseLookup;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.ReverseLookup
{
    /// <summary>
    /// Sends a TGetReverseLookupTargetsRequest, but the reply type is named
    /// TReverseLookupSearchResponse rather than matching the request's name.
    /// </summary>
    public class GetReverseLookupTargets : Request<TGetReverseLookupTargetsRequest, TReverseLookupSearchResponse, ErrorResponse>
    {
        /// <summary>
        /// Hands the request and the optional callbacks to the base unchanged.
        /// </summary>
        public GetReverseLookupTargets(TGetReverseLookupTargetsRequest request, Action<TReverseLookupSearchResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TReverseLookupSearchResponse>> successParsedServiceResponseCallback = null)
            : base("ReverseLookup/GetReverseLookupTargets", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
