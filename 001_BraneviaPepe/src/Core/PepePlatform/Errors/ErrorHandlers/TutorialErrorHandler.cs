/*
 * Turns tutorial client and server errors into critical error notifications with an empty message.
 * CanHandle accepts only those two error kinds in the tutorial group. HandleError then sends each
 * one to the matching private method by its runtime type.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    /// <summary>
    /// Handler for tutorial errors
    /// </summary>
    public class TutorialErrorHandler : BaseServiceErrorHandler
    {
        private void HandleClientError(ClientError clientError)
        {
            // The second argument is the base ErrorCode, always -1 for a ClientError, while the
            // notification's Code carries the client error type as an int.
            SendErrorMessage(clientError.Service, clientError.ErrorCode, new ErrorNotificationMessage
                {
                    Severity = EErrorSeverity.Error,
                    Behaviour = EErrorBehaviour.CriticalError,
                    Code = (int)clientError.ErrorType,
                    Message = string.Empty,
                    Service = EServiceErrorGroup.Tutorial
                });
        }
        
        private void HandleServerError(ServerError serverError)
        {
            // Here the base ErrorCode is always 299, and the notification's Code is the server
            // error type cast to int.
            SendErrorMessage(serverError.Service, serverError.ErrorCode, new ErrorNotificationMessage
                {
                    Severity = EErrorSeverity.Error,
                    Behaviour = EErrorBehaviour.CriticalError,
                    Code = (int) serverError.ServerErrorType,
                    Message = string.Empty,
                    Service = EServiceErrorGroup.Tutorial
                });
        }

        public override bool CanHandle(BaseServiceError error)
        {
            return error.Service == EServiceErrorGroup.Tutorial && (error is ClientError || error is ServerError);
        }
        
        public override void HandleError(BaseServiceError error)
        {
            // An error of any other kind would be ignored here, but CanHandle already filters
            // those out.
            var clientError = error as ClientError;
            var serverError = error as ServerError;
            
            if (clientError != null)
            {
                HandleClientError(clientError);
            }
            else if (serverError != null)
            {
                HandleServerError(serverError);
            }
        }
    }
}
