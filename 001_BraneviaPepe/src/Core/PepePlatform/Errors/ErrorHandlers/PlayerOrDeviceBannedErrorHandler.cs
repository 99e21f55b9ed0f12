/*
 * Sends a warning-level notification with the player-or-device-banned behaviour and a fixed
 * English message for any PlayerOrDeviceBannedError. The error's own code and service group are
 * passed both as arguments and inside the message.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class PlayerOrDeviceBannedErrorHandler : BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error is PlayerOrDeviceBannedError;
        }

        public override void HandleError(BaseServiceError error)
        {
            SendErrorMessage(error.Service, error.ErrorCode, new ErrorNotificationMessage
            {
                Behaviour = EErrorBehaviour.PlayerOrDeviceBanned,
                Code = error.ErrorCode,
                Service = error.Service,
                Severity = EErrorSeverity.Warning,
                Message = "Player or device banned"
            });
        }
    }
}
