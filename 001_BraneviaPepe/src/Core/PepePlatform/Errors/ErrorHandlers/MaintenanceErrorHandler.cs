/*
 * Turns any MaintenanceError into a maintenance-mode notification at error severity.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class MaintenanceErrorHandler : BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error is MaintenanceError;
        }

        public override void HandleError(BaseServiceError error)
        {
            // The fixed value 22 goes in the error-code argument, while the error's own code
            // travels in the message's Code field.
            SendErrorMessage(error.Service, 22, new ErrorNotificationMessage()
            {
                Behaviour = EErrorBehaviour.MaintenanceMode,
                Code = error.ErrorCode,
                Service = error.Service,
                Severity = EErrorSeverity.Error
            });
        }
    }
}
