/*
 * Handles server errors from the inbox service group by sending a notification through
 * SendErrorMessage. An inbox item race exception is downgraded to an info-level log warning, and
 * every other type is an amendable error. In both cases ReturnToCityBuilder is set to false.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Pepe.Client.Services.Transport.error;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class InboxErrorHandler : BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error.Service == EServiceErrorGroup.Inbox
            && error is ServerError;
        }

        public override void HandleError(BaseServiceError error)
        {
            var serverError = error as ServerError;
            // Only the error's type is rechecked here, not its service group, so any server error
            // passed in directly is still sent.
            if (null == serverError)
            {
                Debug.LogError("This error can not be handled by the Inbox Error Handler");
                return;
            }

            var isWarning = serverError.ServerErrorType == TECustomErrorType.INBOX_ITEM_RACE_EXCEPTION;

            SendErrorMessage(error.Service, error.ErrorCode, new ErrorNotificationMessage
            {
                Behaviour = isWarning ? EErrorBehaviour.LogWarning : EErrorBehaviour.AmendableError,
                Code = (int)serverError.ServerErrorType,
                Service = error.Service,
                Severity = isWarning ? EErrorSeverity.Info : EErrorSeverity.Error,
                ReturnToCityBuilder = false,
                Message = string.Empty

            });
        }

    }
}
