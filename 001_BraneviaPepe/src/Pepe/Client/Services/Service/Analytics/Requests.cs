// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Titan;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Analytics
{
    /// <summary>
    /// Filed under Analytics, with the path Analytics/RegisterTitanDeviceToken, although the only
    /// transport namespace imported here is Account.Authentication.V1.Titan. Success is typed as
    /// plain TBase.
    /// </summary>
    public class RegisterTitanDeviceToken : Request<TRegisterTitanTokenRequest, TBase, ErrorResponse>
    {
        public RegisterTitanDeviceToken(TRegisterTitanTokenRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Analytics/RegisterTitanDeviceToken", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
