// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Alliance;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Alliance
{
    /// <summary>
    /// Success is typed as plain TBase, so no response struct is named for joining.
    /// </summary>
    public class JoinAlliance : Request<TJoinAllianceRequest, TBase, ErrorResponse>
    {
        public JoinAlliance(TJoinAllianceRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Alliance/JoinAlliance", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The class and path say KickPlayer, while the request struct is TKickMemberAllianceRequest.
    /// Renaming either one leaves the other, and the path literal, unchanged.
    /// </summary>
    public class KickPlayer : Request<TKickMemberAllianceRequest, TBase, ErrorResponse>
    {
        public KickPlayer(TKickMemberAllianceRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Alliance/KickPlayer", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The request type is plain TBase, so any struct may be passed. ThriftCodec.Serialize writes
    /// the fields of the value's runtime type and yields an empty array for null.
    /// </summary>
    public class LeaveAlliance : Request<TBase, TBase, ErrorResponse>
    {
        public LeaveAlliance(TBase request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Alliance/LeaveAlliance", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Also takes a plain TBase request, yet names TListSearchAlliancesResponse as its success
    /// type.
    /// </summary>
    public class ListRecommendedAlliances : Request<TBase, TListSearchAlliancesResponse, ErrorResponse>
    {
        public ListRecommendedAlliances(TBase request, Action<TListSearchAlliancesResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListSearchAlliancesResponse>> successParsedServiceResponseCallback = null)
            : base("Alliance/ListRecommendedAlliances", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Shares TListSearchAlliancesResponse with ListRecommendedAlliances, so one handler can serve
    /// both; unlike that call, this one names a dedicated request struct.
    /// </summary>
    public class SearchAlliances : Request<TSearchAllianceRequest, TListSearchAlliancesResponse, ErrorResponse>
    {
        public SearchAlliances(TSearchAllianceRequest request, Action<TListSearchAlliancesResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListSearchAlliancesResponse>> successParsedServiceResponseCallback = null)
            : base("Alliance/SearchAlliances", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
