// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.PlayerModel;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Cleanup
{
    /// <summary>
    /// Binds the Cleanup/Clean route to TCleanupResponse on the two-argument Request base, which
    /// has no request type. The constructor therefore passes no body, only the route and up to
    /// three optional callbacks.
    /// </summary>
    public class Clean : Request<TCleanupResponse, ErrorResponse>
    {
        public Clean(Action<TCleanupResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TCleanupResponse>> successParsedServiceResponseCallback = null)
            : base("Cleanup/Clean", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
