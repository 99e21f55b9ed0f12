// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Mission.V1.Action;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Mission.Action
{
    /// <summary>
    /// The route follows the same pattern as every class here: the namespace path below Service,
    /// plus the class name. The body is a TListDrawnActionsRequest, and the reply decodes as a
    /// TListDrawnActionsResponse.
    /// </summary>
    public class ListDrawnActions : Request<TListDrawnActionsRequest, TListDrawnActionsResponse, ErrorResponse>
    {
        /// <summary>
        /// The request goes to the base unchanged. The callbacks are optional and null by default.
        /// </summary>
        public ListDrawnActions(TListDrawnActionsRequest request, Action<TListDrawnActionsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListDrawnActionsResponse>> successParsedServiceResponseCallback = null)
            : base("Mission/Action/ListDrawnActions", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Carries a TStartActionRequest but declares no typed reply. On success the callback gets a
    /// TBase, so without a cast only the fact of success is usable.
    /// </summary>
    public class StartAction : Request<TStartActionRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks are not.
        /// </summary>
        public StartAction(TStartActionRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Mission/Action/StartAction", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
