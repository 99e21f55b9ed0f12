// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Leaderboards;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Leaderboards
{
    /// <summary>
    /// Wraps eight league and leaderboard calls on the generic Request base, each fixing a route
    /// under Leaderboards/ and its Thrift types. Two base shapes appear. Calls with a request
    /// object pass it through, while GetMyLeagueRewards and GetPayoutTime use the two-argument base
    /// and send no body. GetMyLeagueRewards and GetRewardsByLeague share
    /// TGetRewardsByLeagueResponse, so one handler can serve both. ClaimPromotionRewards reports
    /// success only as TBase.
    /// </summary>
    public class ClaimPromotionRewards : Request<TClaimPromotionRewardsRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// Success is typed only as TBase, so a caller gets no concrete claim result without
        /// casting.
        /// </summary>
        public ClaimPromotionRewards(TClaimPromotionRewardsRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/ClaimPromotionRewards", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetCurrentLeague : Request<TGetCurrentLeagueRequest, TGetCurrentLeagueResponse, ErrorResponse>
    {
        /// <summary>
        /// Request and response are TGetCurrentLeagueRequest and TGetCurrentLeagueResponse, and all
        /// three callbacks default to null.
        /// </summary>
        public GetCurrentLeague(TGetCurrentLeagueRequest request, Action<TGetCurrentLeagueResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetCurrentLeagueResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetCurrentLeague", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetLeaguesInformation : Request<TGetLeaguesInformationRequest, TGetLeaguesInformationResponse, ErrorResponse>
    {
        public GetLeaguesInformation(TGetLeaguesInformationRequest request, Action<TGetLeaguesInformationResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetLeaguesInformationResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetLeaguesInformation", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetMyLeagueRewards : Request<TGetRewardsByLeagueResponse, ErrorResponse>
    {
        /// <summary>
        /// This call has no request parameter, so the base gets only the route and callbacks. Its
        /// result type still matches GetRewardsByLeague, which does take a
        /// TGetRewardsByLeagueRequest.
        /// </summary>
        public GetMyLeagueRewards(Action<TGetRewardsByLeagueResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetRewardsByLeagueResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetMyLeagueRewards", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetPayoutTime : Request<TGetPayoutTimeResponse, ErrorResponse>
    {
        /// <summary>
        /// Also bodiless; success is typed as TGetPayoutTimeResponse.
        /// </summary>
        public GetPayoutTime(Action<TGetPayoutTimeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetPayoutTimeResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetPayoutTime", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetPlayerPosition : Request<TGetPlayerPositionRequest, TGetPlayerPositionResponse, ErrorResponse>
    {
        /// <summary>
        /// Forwards a TGetPlayerPositionRequest; the callbacks are typed for
        /// TGetPlayerPositionResponse.
        /// </summary>
        public GetPlayerPosition(TGetPlayerPositionRequest request, Action<TGetPlayerPositionResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetPlayerPositionResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetPlayerPosition", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetRewardsByLeague : Request<TGetRewardsByLeagueRequest, TGetRewardsByLeagueResponse, ErrorResponse>
    {
        /// <summary>
        /// Takes an explicit TGetRewardsByLeagueRequest, unlike GetMyLeagueRewards, which reaches
        /// the same response type without a body.
        /// </summary>
        public GetRewardsByLeague(TGetRewardsByLeagueRequest request, Action<TGetRewardsByLeagueResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetRewardsByLeagueResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetRewardsByLeague", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetTopPlayers : Request<TGetTopPlayersRequest, TGetTopPlayersResponse, ErrorResponse>
    {
        /// <summary>
        /// Forwards a TGetTopPlayersRequest; the third callback receives the TGetTopPlayersResponse
        /// wrapped in ParsedServiceResponse.
        /// </summary>
        public GetTopPlayers(TGetTopPlayersRequest request, Action<TGetTopPlayersResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetTopPlayersResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/GetTopPlayers", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
