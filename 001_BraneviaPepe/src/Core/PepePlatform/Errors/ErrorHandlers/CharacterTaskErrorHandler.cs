/*
 * Routes server errors from the character task service group into a notification sent through the
 * base class's SendErrorMessage. The notification is informational, with a log-warning behaviour,
 * rather than an error. Anything else that reaches HandleError is reported to analytics as an
 * unhandled client crash.
 */
using UnityEngine;
using Pepe.Client.Services.Transport.error;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class CharacterTaskErrorHandler : BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error is ServerError && error.Service == EServiceErrorGroup.CharacterTask;
        }

        public override void HandleError(BaseServiceError error)
        {
            var serverError = error as ServerError;

            // CanHandle is checked again so that a direct call with the wrong error still ends in
            // the crash report instead of a notification.
            if (!CanHandle(error) || serverError == null)
            {
                AnalyticsManager.Instance.TrackClientCrash(EClientCrashErrorType.UnhandledException, error);
                return;
            }

            SendErrorMessage(EServiceErrorGroup.CharacterTask, error.ErrorCode, new ErrorNotificationMessage
            {
                Severity = EErrorSeverity.Info,
                Behaviour = EErrorBehaviour.LogWarning,
                Code = (int)serverError.ServerErrorType,
                Message = serverError.Message,
                Service = error.Service
            });
        }
    }
}
