// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.InfoButton.Hash;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.InfoButton.Hash
{
    /// <summary>
    /// Binds the InfoButton/Hash/ListHashInfo route to TListHashInfoRequest and
    /// TListHashInfoResponse on the generic Request base. The constructor only forwards the request
    /// and three optional callbacks, each defaulting to null.
    /// </summary>
    public class ListHashInfo : Request<TListHashInfoRequest, TListHashInfoResponse, ErrorResponse>
    {
        public ListHashInfo(TListHashInfoRequest request, Action<TListHashInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListHashInfoResponse>> successParsedServiceResponseCallback = null)
            : base("InfoButton/Hash/ListHashInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
