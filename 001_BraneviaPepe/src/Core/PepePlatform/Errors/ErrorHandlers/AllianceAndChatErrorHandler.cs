/*
 * Turns server errors from the alliance or chat service groups into an
 * AllianceErrorNotificationMessage that carries the server's error type. Anything else passed to
 * HandleError is tracked as an unhandled-exception client crash instead of being raised.
 */
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class AllianceAndChatErrorHandler: IServiceErrorHandler
    {
        public bool CanHandle(BaseServiceError error)
        {
            return error is ServerError &&
                   (error.Service
                 == EServiceErrorGroup.Alliance
                 || error.Service
                 == EServiceErrorGroup.Chat);
        }

        public void HandleError(BaseServiceError error)
        {
            ServerError serverError = error as ServerError;

            // HandleError repeats the CanHandle test, so even a caller that skips CanHandle cannot
            // raise an alliance message for another kind of error.
            if (!CanHandle(error) || serverError == null)
            {
                AnalyticsManager.Instance.TrackClientCrash(EClientCrashErrorType.UnhandledException, error);
                return;
            }

            MessageRouter.RaiseMessage(new AllianceErrorNotificationMessage { TECustomErrorType = serverError.ServerErrorType });
        }
    }
}
