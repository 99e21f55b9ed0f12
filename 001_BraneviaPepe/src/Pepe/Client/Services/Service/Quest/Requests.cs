// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Quests;
using Pepe.Client.Services.Transport.quests;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Quest
{
    /// <summary>
    /// Both Transport.Quests and Transport.quests are imported. C# treats them as separate
    /// namespaces, so each T type here resolves to whichever declares it, and a same-named type in
    /// both would make the reference ambiguous. This claim returns a bare TBase.
    /// </summary>
    public class ClaimDailyQuest : Request<TClaimDailyQuestRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// Passes the TClaimDailyQuestRequest to the base; the callbacks are optional.
        /// </summary>
        public ClaimDailyQuest(TClaimDailyQuestRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Quest/ClaimDailyQuest", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Unlike ClaimDailyQuest, this claim decodes its reply into a typed TClaimQuestResponse.
    /// </summary>
    public class ClaimQuest : Request<TClaimQuestRequest, TClaimQuestResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks default to null.
        /// </summary>
        public ClaimQuest(TClaimQuestRequest request, Action<TClaimQuestResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimQuestResponse>> successParsedServiceResponseCallback = null)
            : base("Quest/ClaimQuest", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Fetches daily quests using its own request type and its own response type.
    /// </summary>
    public class GetDailyQuests : Request<TGetDailyQuestsRequest, TGetDailyQuestsResponse, ErrorResponse>
    {
        /// <summary>
        /// Hands the request and callbacks to the base unchanged.
        /// </summary>
        public GetDailyQuests(TGetDailyQuestsRequest request, Action<TGetDailyQuestsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetDailyQuestsResponse>> successParsedServiceResponseCallback = null)
            : base("Quest/GetDailyQuests", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// GetEventQuests and GetQuests share TGetQuestsRequest as their request type. Only the route
    /// and the response type, TGetEventQuestsResponse versus TGetQuestsResponse, differ.
    /// </summary>
    public class GetEventQuests : Request<TGetQuestsRequest, TGetEventQuestsResponse, ErrorResponse>
    {
        /// <summary>
        /// A handler written for GetQuests cannot be reused here, because the success callback's
        /// type differs.
        /// </summary>
        public GetEventQuests(TGetQuestsRequest request, Action<TGetEventQuestsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetEventQuestsResponse>> successParsedServiceResponseCallback = null)
            : base("Quest/GetEventQuests", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The general quest list, with the same request type as GetEventQuests.
    /// </summary>
    public class GetQuests : Request<TGetQuestsRequest, TGetQuestsResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks are optional.
        /// </summary>
        public GetQuests(TGetQuestsRequest request, Action<TGetQuestsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetQuestsResponse>> successParsedServiceResponseCallback = null)
            : base("Quest/GetQuests", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
