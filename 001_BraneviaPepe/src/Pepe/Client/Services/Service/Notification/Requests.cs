// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Notification;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Notification
{
    /// <summary>
    /// Sends a TNotificationUpdateRequest whose type comes from the
    /// Account.Authentication.V1.Notification transport namespace, while the route begins with
    /// "Notification". A success yields a bare TBase.
    /// </summary>
    public class NotificationUpdate : Request<TNotificationUpdateRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// The request is required. The three callbacks are optional and default to null.
        /// </summary>
        public NotificationUpdate(TNotificationUpdateRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Notification/NotificationUpdate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
