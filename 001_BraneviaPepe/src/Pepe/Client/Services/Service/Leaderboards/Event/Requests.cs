// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Leaderboards.Event
{
    /// <summary>
    /// Wraps three event-leaderboard calls under Leaderboards/Event on the generic Request base,
    /// each pairing its own Thrift request and response types. Constructors forward the route, the
    /// caller's request and three optional callbacks. The third callback receives the response
    /// wrapped in ParsedServiceResponse.
    /// </summary>
    public class ClaimLeaderboardReward : Request<TClaimLeaderboardRewardRequest, TClaimLeaderboardRewardResponse, ErrorResponse>
    {
        public ClaimLeaderboardReward(TClaimLeaderboardRewardRequest request, Action<TClaimLeaderboardRewardResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimLeaderboardRewardResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/Event/ClaimLeaderboardReward", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetLeaderboards : Request<TGetLeaderboardsRequest, TGetLeaderboardsResponse, ErrorResponse>
    {
        /// <summary>
        /// GetLeaderboards and GetLeaderboardView differ both in route and in both Thrift types, so
        /// their callbacks are not interchangeable.
        /// </summary>
        public GetLeaderboards(TGetLeaderboardsRequest request, Action<TGetLeaderboardsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetLeaderboardsResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/Event/GetLeaderboards", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetLeaderboardView : Request<TGetLeaderboardViewRequest, TGetLeaderboardViewResponse, ErrorResponse>
    {
        /// <summary>
        /// The callbacks are typed for TGetLeaderboardViewResponse, and any callback the caller
        /// leaves out stays null when passed to the base.
        /// </summary>
        public GetLeaderboardView(TGetLeaderboardViewRequest request, Action<TGetLeaderboardViewResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetLeaderboardViewResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/Event/GetLeaderboardView", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
