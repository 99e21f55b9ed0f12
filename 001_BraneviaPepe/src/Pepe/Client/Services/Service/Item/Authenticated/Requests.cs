// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Model;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Item.Authenticated
{
    /// <summary>
    /// Binds the Item/Authenticated/ListModels route to TListModelsRequest and TListModelsResponse
    /// on the generic Request base. The constructor forwards the request and up to three optional
    /// callbacks, all defaulting to null.
    /// </summary>
    public class ListModels : Request<TListModelsRequest, TListModelsResponse, ErrorResponse>
    {
        public ListModels(TListModelsRequest request, Action<TListModelsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListModelsResponse>> successParsedServiceResponseCallback = null)
            : base("Item/Authenticated/ListModels", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
