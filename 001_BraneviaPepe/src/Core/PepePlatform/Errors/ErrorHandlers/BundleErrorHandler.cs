/*
 * Handles every error from the Content service group by raising a BundleError notification with
 * the original code and service. Because that behaviour is neither LogWarning nor CriticalError,
 * SendErrorMessage raises it without logging it.
 */
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class BundleErrorHandler: BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error.Service == EServiceErrorGroup.Content;
        }

        public override void HandleError(BaseServiceError error)
        {
            ErrorNotificationMessage notificationMsg = new ErrorNotificationMessage
            {
                Behaviour = EErrorBehaviour.BundleError,
                Code      = error.ErrorCode,
                Service   = error.Service,
                Severity  = EErrorSeverity.Error,
                Message   = "Bundle error"
            };

            SendErrorMessage(error.Service, error.ErrorCode, notificationMsg);
        }
    }
}
