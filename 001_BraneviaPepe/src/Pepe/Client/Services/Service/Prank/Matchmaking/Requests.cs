// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Battle;
using Pepe.Client.Services.Transport.Matchmaking.V1;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Prank.Matchmaking
{
    /// <summary>
    /// MatchmakingRefresh and MatchmakingSearch are both bodiless and both decode to
    /// TMatchmakingSearchResult. Only the route tells them apart, so choosing the wrong class calls
    /// the other endpoint and still gets an identically typed reply.
    /// </summary>
    public class MatchmakingRefresh : Request<TMatchmakingSearchResult, ErrorResponse>
    {
        /// <summary>
        /// Accepts callbacks only; each defaults to null.
        /// </summary>
        public MatchmakingRefresh(Action<TMatchmakingSearchResult> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TMatchmakingSearchResult>> successParsedServiceResponseCallback = null)
            : base("Prank/Matchmaking/MatchmakingRefresh", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Same shape as MatchmakingRefresh, differing only in the last route segment.
    /// </summary>
    public class MatchmakingSearch : Request<TMatchmakingSearchResult, ErrorResponse>
    {
        /// <summary>
        /// No request can be supplied, only the optional callbacks.
        /// </summary>
        public MatchmakingSearch(Action<TMatchmakingSearchResult> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TMatchmakingSearchResult>> successParsedServiceResponseCallback = null)
            : base("Prank/Matchmaking/MatchmakingSearch", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The one class in this namespace that sends a body, a TRevengeInfoRequest. Its reply decodes
    /// as a TRevengeInfoResponse.
    /// </summary>
    public class RevengeInfo : Request<TRevengeInfoRequest, TRevengeInfoResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks are optional.
        /// </summary>
        public RevengeInfo(TRevengeInfoRequest request, Action<TRevengeInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TRevengeInfoResponse>> successParsedServiceResponseCallback = null)
            : base("Prank/Matchmaking/RevengeInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
