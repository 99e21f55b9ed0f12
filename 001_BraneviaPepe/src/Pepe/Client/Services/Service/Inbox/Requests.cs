// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Inbox;
using Pepe.Client.Services.Transport.Inbox.Claim;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Inbox
{
    /// <summary>
    /// Wraps the three Inbox server calls on the generic Request base. ClaimPlayerInboxMessage
    /// returns a TClaimPlayerInboxMessageResponse, GetPlayerInbox sends no body, and
    /// ReadPlayerInboxMessage reports success only as TBase. Each constructor forwards its route,
    /// any request and up to three optional callbacks.
    /// </summary>
    public class ClaimPlayerInboxMessage : Request<TClaimPlayerInboxMessageRequest, TClaimPlayerInboxMessageResponse, ErrorResponse>
    {
        /// <summary>
        /// All three callbacks default to null; the third receives the same
        /// TClaimPlayerInboxMessageResponse wrapped in ParsedServiceResponse.
        /// </summary>
        public ClaimPlayerInboxMessage(TClaimPlayerInboxMessageRequest request, Action<TClaimPlayerInboxMessageResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimPlayerInboxMessageResponse>> successParsedServiceResponseCallback = null)
            : base("Inbox/ClaimPlayerInboxMessage", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetPlayerInbox : Request<TGetPlayerInboxResponse, ErrorResponse>
    {
        /// <summary>
        /// Uses the two-argument base that has no request type, so only the route and callbacks are
        /// passed and no body is sent.
        /// </summary>
        public GetPlayerInbox(Action<TGetPlayerInboxResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetPlayerInboxResponse>> successParsedServiceResponseCallback = null)
            : base("Inbox/GetPlayerInbox", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class ReadPlayerInboxMessage : Request<TReadPlayerInboxMessageRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// Success is typed only as TBase, so a caller reads no concrete result without casting.
        /// </summary>
        public ReadPlayerInboxMessage(TReadPlayerInboxMessageRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Inbox/ReadPlayerInboxMessage", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
