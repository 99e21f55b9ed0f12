/*
 * Turns matchmaking and revenge server errors into error notifications, choosing the behaviour
 * from the server's error type. Choosing the behaviour for a target that vanished also sends a
 * fresh revenge list request, as a side effect.
 */
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Revenge;
using Frictionless;
using Pepe.Client.Services.Transport.error;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    /// <summary>
    /// Server errors of raids (matchmaking) and revenges. A target that is gone (under attack,
    /// stolen, no longer available) reads as invalid targets and the revenge list is asked
    /// again; anything else is a raid internal error.
    /// </summary>
    public class RaidRevengeErrorHandler : BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            // Other groups, and errors of these groups that are not ServerError, are left for
            // other handlers.
            return (error.Service == EServiceErrorGroup.MatchMaking || error.Service == EServiceErrorGroup.Revenge)
                   && error is ServerError;
        }

        public override void HandleError(BaseServiceError error)
        {
            // The cast relies on CanHandle having accepted only ServerError.
            var serverError = (ServerError)error;

            // A null message is sent as an empty string; Code carries the numeric server error
            // type.
            var notificationMsg = new ErrorNotificationMessage
            {
                Severity  = EErrorSeverity.Error,
                Behaviour = GetBehaviour(serverError),
                Code      = (int)serverError.ServerErrorType,
                Message   = string.IsNullOrEmpty(serverError.Message) ? string.Empty : serverError.Message
            };

            SendErrorMessage(error.Service, error.ErrorCode, notificationMsg);
        }

        private static EErrorBehaviour GetBehaviour(ServerError error)
        {
            switch (error.ServerErrorType)
            {
                case TECustomErrorType.USER_UNDER_ATTACK:
                case TECustomErrorType.CRATE_ALREADY_STOLEN:
                case TECustomErrorType.CRATE_NOT_AVAILABLE:
                case TECustomErrorType.ATTEMPT_ALREADY_SUCCEEDED:
                    // Requests the revenge list again each time one of these errors is mapped.
                    ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>().GetRevengeList();
                    return EErrorBehaviour.RaidInvalidTargets;

                // Running out of battle time gets its own behaviour rather than the internal
                // error.
                case TECustomErrorType.CRATE_BATTLE_RUNNING_OUT_OF_TIME:
                    return EErrorBehaviour.TimeIsUp;

                default:
                    return EErrorBehaviour.RaidInternalError;
            }
        }
    }
}
