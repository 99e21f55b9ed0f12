// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Battle.Campaign.V2
{
    /// <summary>
    /// Wraps eight Battle/Campaign/V2 server calls. Each is a subclass of the generic Request base
    /// that fixes a route string and the Thrift request and response types. A constructor only
    /// forwards the caller's request object and up to three optional callbacks to the base, so
    /// sending, decoding and dispatch all happen there. Each route ends in the class name.
    /// GetUpdatedCampaignInfo and GetUpdatedStageInfo use types named TGetCampaignInfo and
    /// TGetStageInfo, without the word Updated. RefreshStage and StartStage type their success
    /// result as plain TBase, and ListCoreCampaigns accepts any TBase as its request.
    /// </summary>
    public class AutoWin : Request<TAutoWinRequest, TAutoWinResponse, ErrorResponse>
    {
        /// <summary>
        /// The first callback is typed for TAutoWinResponse, the second for ErrorResponse, and the
        /// third for the same response wrapped in ParsedServiceResponse. All three default to null,
        /// so a caller can supply any subset; what happens to a missing one is decided in the base.
        /// </summary>
        public AutoWin(TAutoWinRequest request, Action<TAutoWinResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TAutoWinResponse>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/AutoWin", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class FinishStage : Request<TFinishStageRequest, TFinishStageResponse, ErrorResponse>
    {
        /// <summary>
        /// Beside the generic arguments, the route literal is the only thing that tells FinishStage
        /// apart from AutoWin.
        /// </summary>
        public FinishStage(TFinishStageRequest request, Action<TFinishStageResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TFinishStageResponse>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/FinishStage", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The class name and the route carry the word Updated, but the Thrift request and response
    /// types do not.
    /// </summary>
    public class GetUpdatedCampaignInfo : Request<TGetCampaignInfoRequest, TGetCampaignInfoResponse, ErrorResponse>
    {
        public GetUpdatedCampaignInfo(TGetCampaignInfoRequest request, Action<TGetCampaignInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetCampaignInfoResponse>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/GetUpdatedCampaignInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetUpdatedStageInfo : Request<TGetStageInfoRequest, TGetStageInfoResponse, ErrorResponse>
    {
        public GetUpdatedStageInfo(TGetStageInfoRequest request, Action<TGetStageInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetStageInfoResponse>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/GetUpdatedStageInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The success type is the bare TBase interface, so a success callback gets the result without
    /// a concrete struct type and must cast it to read fields.
    /// </summary>
    public class RefreshStage : Request<TRefreshStageRequest, TBase, ErrorResponse>
    {
        public RefreshStage(TRefreshStageRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/RefreshStage", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Like RefreshStage, this call reports success only as TBase, while its request has the
    /// concrete TStartStageRequest type.
    /// </summary>
    public class StartStage : Request<TStartStageRequest, TBase, ErrorResponse>
    {
        public StartStage(TStartStageRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/StartStage", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetPlayerCampaignStatus : Request<TGetPlayerCampaignStatusRequest, TPlayerCampaignStatus, ErrorResponse>
    {
        public GetPlayerCampaignStatus(TGetPlayerCampaignStatusRequest request, Action<TPlayerCampaignStatus> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TPlayerCampaignStatus>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/GetPlayerCampaignStatus", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The request type is TBase, so any Thrift struct can be passed as the body; the success
    /// result is a TListCampaignInfoResponse.
    /// </summary>
    public class ListCoreCampaigns : Request<TBase, TListCampaignInfoResponse, ErrorResponse>
    {
        public ListCoreCampaigns(TBase request, Action<TListCampaignInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListCampaignInfoResponse>> successParsedServiceResponseCallback = null)
            : base("Battle/Campaign/V2/ListCoreCampaigns", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
