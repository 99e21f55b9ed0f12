/*
 * Base class for service error handlers. Subclasses decide CanHandle and build an
 * ErrorNotificationMessage, then pass it to SendErrorMessage, which logs it, raises it on the
 * message router, or does both, depending on its behaviour.
 */
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public abstract class BaseServiceErrorHandler: IServiceErrorHandler
    {
        public abstract bool CanHandle(BaseServiceError error);

        public abstract void HandleError(BaseServiceError error);

        /// <summary>
        /// A LogWarning behaviour is only logged as a warning and never raised. Every other behaviour is
        /// raised, and CriticalError is also logged as an error.
        /// </summary>
        protected static void SendErrorMessage(EServiceErrorGroup service, int errorCode, ErrorNotificationMessage notification)
        {
            if (notification.Behaviour == EErrorBehaviour.LogWarning)
            {
                string strErrorCode = "(" + errorCode;
                // For error code 299 the notification's code and its name are appended: errorCode
                // 299 with notification.Code 5 gives "(299:5 - <name>)", while errorCode 500 gives
                // just "(500)".
                strErrorCode += errorCode == 299 ? ":" + notification.Code + " - " + GetErrorName(notification.Code) + ")" : ")";

                string strMessage = $"ClientServices: Warning  | Subservice: {service} | Code: {strErrorCode} | Msg: {notification.Message}";
                Debug.LogWarning(strMessage);
            }
            else
            {
                if (notification.Behaviour == EErrorBehaviour.CriticalError)
                {
                    string strErrorCode = "(" + errorCode;
                    strErrorCode += errorCode == 299 ? ":" + notification.Code + " - " + GetErrorName(notification.Code) + ")" : ")";

                    string strMessage = $"ClientServices: Critical error  | Subservice: {service} | Code: {strErrorCode} | Msg: {notification.Message}";
                    Debug.LogError(strMessage);
                }

                MessageRouter.RaiseMessage(notification);
            }
        }
        /// <summary>
        /// ToString gives the TECustomErrorType member name, or the number itself when no member
        /// has that value.
        /// </summary>
        private static string GetErrorName(int code)
        {
            try
            {
                var eCode = (global::Pepe.Client.Services.Transport.error.TECustomErrorType)code;

                return eCode.ToString();
            }
            catch
            {
                return "Unknown";
            }
        }
    }
}
