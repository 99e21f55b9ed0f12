/*
 * Fallback handler that accepts any server or client error and turns it into an error-severity
 * notification through SendErrorMessage. Client errors always get the amendable behaviour and an
 * empty message. Server errors get a behaviour that GetBehaviour picks from their custom error
 * type, and their own message is passed on.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Pepe.Client.Services.Transport.error;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class DefaultServiceErrorHandler : BaseServiceErrorHandler
    {
        /// <summary>
        /// Maps a few server error types to their own behaviours. The two token types share the
        /// expired-session behaviour, and every unlisted type falls back to AmendableError.
        /// </summary>
        private EErrorBehaviour GetBehaviour(ServerError error)
        {
            switch (error.ServerErrorType)
            {
                case TECustomErrorType.CLIENT_OBSOLETE_VERSION:
                    return EErrorBehaviour.ForceUpdate;

                case TECustomErrorType.PEPE_TOKEN_MANUAL_REFRESH:
                case TECustomErrorType.PEPE_TOKEN_EXPIRE:
                    return EErrorBehaviour.ExpiredSession;

                case TECustomErrorType.CRAFT_RECIPE_INGREDIENT_MISSING:
                    return EErrorBehaviour.RecipeIngredientMissing;

                default:
                    return EErrorBehaviour.AmendableError;
            }
        }

        private void HandleClientError(ClientError clientError)
        {
            SendErrorMessage(
                clientError.Service,
                clientError.ErrorCode,
                new ErrorNotificationMessage
                {
                    Severity = EErrorSeverity.Error,
                    Behaviour = EErrorBehaviour.AmendableError,
                    Code = (int)clientError.ErrorType,
                    Message = string.Empty,
                    Service = clientError.Service
                });
        }

        public override bool CanHandle(BaseServiceError error)
        {
            return error is ServerError || error is ClientError;
        }

        public override void HandleError(BaseServiceError error)
        {
            // Client errors are checked first, and the return means a client error never reaches
            // the server branch.
            var clientError = error as ClientError;
            if (clientError != null)
            {
                HandleClientError(clientError);
                return;
            }

            var serverError = error as ServerError;
            // An error of any other type is dropped with no notification and no report.
            if (serverError == null)
                return;

            var behaviour = GetBehaviour(serverError);
            SendErrorMessage(
                error.Service,
                error.ErrorCode,
                new ErrorNotificationMessage
                {
                    Severity = EErrorSeverity.Error,
                    Behaviour = behaviour,
                    Code = (int)serverError.ServerErrorType,
                    Message = string.IsNullOrEmpty(serverError.Message) ? string.Empty : serverError.Message
                });
        }
    }
}
