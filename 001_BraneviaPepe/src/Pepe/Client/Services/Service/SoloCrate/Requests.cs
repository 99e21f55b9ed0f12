// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.SoloCrate;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.SoloCrate
{
    /// <summary>
    /// Two solo-crate requests, each a thin Request subclass that fixes a route under SoloCrate/
    /// and the Thrift types of its body and replies. ClaimSoloCrate sends a
    /// TClaimSoloCrateTierRequest and expects a TClaimSoloCrateTierResponse. GetSoloCrateInfo
    /// expects a TGetSoloCrateStatusResponse.
    /// </summary>
    public class ClaimSoloCrate : Request<TClaimSoloCrateTierRequest, TClaimSoloCrateTierResponse, ErrorResponse>
    {
        public ClaimSoloCrate(TClaimSoloCrateTierRequest request, Action<TClaimSoloCrateTierResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimSoloCrateTierResponse>> successParsedServiceResponseCallback = null)
            : base("SoloCrate/ClaimSoloCrate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The body is typed only as TBase, so the caller chooses which Thrift struct to send and
    /// nothing here constrains its fields.
    /// </summary>
    public class GetSoloCrateInfo : Request<TBase, TGetSoloCrateStatusResponse, ErrorResponse>
    {
        /// <summary>
        /// As in ClaimSoloCrate, every callback is optional and is forwarded to the base Request
        /// with the route.
        /// </summary>
        public GetSoloCrateInfo(TBase request, Action<TGetSoloCrateStatusResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetSoloCrateStatusResponse>> successParsedServiceResponseCallback = null)
            : base("SoloCrate/GetSoloCrateInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
