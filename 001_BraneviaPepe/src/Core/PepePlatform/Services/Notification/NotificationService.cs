/*
 * Sends the push-notification enabled flag and token to the platform as a notification update
 * through PepePlatformFacade. No success handler is given, and a failed request is only logged
 * with the error's customError text.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Notification
{
    using global::Pepe.Client.Services;
    using global::Pepe.Client.Services.Common.Model.Response;
    using global::Pepe.Client.Services.Service.Notification;
    using global::Pepe.Client.Services.Transport.Account.Authentication.V1.Notification;
    using Thrift.Protocol;
    using UnityEngine;

    public class NotificationService
    {
        public NotificationService()
        {
        }

        public void SetPushNotificationInfo(bool enable, string token)
        {
            // A null or empty token is replaced by a fixed placeholder, so the request never
            // carries an empty token.
            if (string.IsNullOrEmpty(token))
            {
                token = "NOT_USED";
            }
            TNotificationUpdateRequest pRequest = new TNotificationUpdateRequest {
                Enabled = enable,
                PushNotificationToken = token
            };
            NotificationUpdate update = new NotificationUpdate(pRequest, null, error => Debug.LogError("PushNotificationInfo ERROR: " + error.customError));
            PepePlatformFacade.Instance().MakeRequest<TBase, ErrorResponse>(update, false);
        }
    }
}
