// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Pushnotification;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Account.Pushnotification
{
    /// <summary>
    /// Success is typed as plain TBase, so no response struct is named. The path is this namespace,
    /// Account/Pushnotification, plus the class name, and all three callbacks are optional.
    /// </summary>
    public class PushNotificationInfo : Request<TPushNotificationInfoRequest, TBase, ErrorResponse>
    {
        public PushNotificationInfo(TPushNotificationInfoRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Pushnotification/PushNotificationInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
