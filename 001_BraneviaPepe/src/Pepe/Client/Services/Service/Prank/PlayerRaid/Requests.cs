// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Battle;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Prank.PlayerRaid
{
    /// <summary>
    /// Each class here pairs its own request type with its own response type, so unlike the
    /// bodiless matchmaking calls, every one of them must be given a request.
    /// </summary>
    public class StartRaid : Request<TStartRaidRequest, TStartRaidResponse, ErrorResponse>
    {
        /// <summary>
        /// The TStartRaidRequest goes to the base as the body, and the reply decodes as a
        /// TStartRaidResponse.
        /// </summary>
        public StartRaid(TStartRaidRequest request, Action<TStartRaidResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TStartRaidResponse>> successParsedServiceResponseCallback = null)
            : base("Prank/PlayerRaid/StartRaid", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The counterpart to StartRaid, with its own TEndRaidRequest and TEndRaidResponse. Nothing in
    /// these classes ties the two calls together, so any ordering between them is left to whoever
    /// issues them.
    /// </summary>
    public class EndRaid : Request<TEndRaidRequest, TEndRaidResponse, ErrorResponse>
    {
        /// <summary>
        /// Passes the request and the optional callbacks to the base unchanged.
        /// </summary>
        public EndRaid(TEndRaidRequest request, Action<TEndRaidResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TEndRaidResponse>> successParsedServiceResponseCallback = null)
            : base("Prank/PlayerRaid/EndRaid", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Uses types separate from StartRaid's, so a raid request object cannot be passed to
    /// StartRevenge.
    /// </summary>
    public class StartRevenge : Request<TStartRevengeRequest, TStartRevengeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks default to null.
        /// </summary>
        public StartRevenge(TStartRevengeRequest request, Action<TStartRevengeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TStartRevengeResponse>> successParsedServiceResponseCallback = null)
            : base("Prank/PlayerRaid/StartRevenge", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
