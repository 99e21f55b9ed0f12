// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.GameContentVersion;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.content
{
    /// <summary>
    /// Declares the request for the game content version configuration on the lowercase content/
    /// route, which matches this namespace's lowercase name. It sends a
    /// TGetGameContentVersionConfigRequest and types its success reply as
    /// TGetGameContentVersionConfigResponse.
    /// </summary>
    public class GetGameContentVersionConfig : Request<TGetGameContentVersionConfigRequest, TGetGameContentVersionConfigResponse, ErrorResponse>
    {
        /// <summary>
        /// The route keeps the lowercase prefix, and any change to its case changes the path string
        /// given to the base Request.
        /// </summary>
        public GetGameContentVersionConfig(TGetGameContentVersionConfigRequest request, Action<TGetGameContentVersionConfigResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetGameContentVersionConfigResponse>> successParsedServiceResponseCallback = null)
            : base("content/GetGameContentVersionConfig", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
