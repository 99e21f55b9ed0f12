// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.LiveOps
{
    /// <summary>
    /// Takes no request body, since it uses the two-type-argument Request base. A success yields
    /// only a TBase, Thrift's common struct interface, so a handler must cast to reach any fields.
    /// </summary>
    public class EvaluateLiveOpsEvents : Request<TBase, ErrorResponse>
    {
        /// <summary>
        /// The only required input is nothing. All three callbacks are optional and default to
        /// null, and the route string selects the endpoint.
        /// </summary>
        public EvaluateLiveOpsEvents(Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("LiveOps/EvaluateLiveOpsEvents", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
