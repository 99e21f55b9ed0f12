// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Bundle.V1.GetContent;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Bundle
{
    /// <summary>
    /// Binds the Bundle/GetContent route to TGetContentRequest and TGetContentResponse on the
    /// generic Request base. The constructor only forwards the request and its three optional
    /// callbacks, each defaulting to null.
    /// </summary>
    public class GetContent : Request<TGetContentRequest, TGetContentResponse, ErrorResponse>
    {
        public GetContent(TGetContentRequest request, Action<TGetContentResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetContentResponse>> successParsedServiceResponseCallback = null)
            : base("Bundle/GetContent", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
