// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Chat;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Chat
{
    /// <summary>
    /// Wraps the two Chat server calls on the generic Request base. RetrieveMessages pairs
    /// TRetrieveMessagesRequest with TRetrieveMessagesResponse, while SaveMessage types its success
    /// result only as TBase. Each constructor just forwards the route, the request and up to three
    /// optional callbacks.
    /// </summary>
    public class RetrieveMessages : Request<TRetrieveMessagesRequest, TRetrieveMessagesResponse, ErrorResponse>
    {
        public RetrieveMessages(TRetrieveMessagesRequest request, Action<TRetrieveMessagesResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TRetrieveMessagesResponse>> successParsedServiceResponseCallback = null)
            : base("Chat/RetrieveMessages", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class SaveMessage : Request<TSaveMessageRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// A success callback here receives a TBase rather than a concrete response struct, so any
        /// field access needs a cast.
        /// </summary>
        public SaveMessage(TSaveMessageRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Chat/SaveMessage", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
