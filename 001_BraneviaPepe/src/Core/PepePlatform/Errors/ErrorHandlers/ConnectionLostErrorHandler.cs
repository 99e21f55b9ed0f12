/*
 * Handles ConnectionLostError. For code -1005, while the game item service is still requesting, it
 * retries that service's model refresh instead of notifying, up to three times per handler
 * instance; every other case raises a ConnectionLost notification.
 */
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class ConnectionLostErrorHandler: BaseServiceErrorHandler
    {
        private const int _maxErrorCount = 3;

        /// <summary>
        /// Counts retries for the lifetime of this handler. Nothing in this class resets it, so
        /// once three retries have been made, every later -1005 goes straight to the notification.
        /// </summary>
        private int _errorCount;

        public override bool CanHandle(BaseServiceError error)
        {
            return error is ConnectionLostError;
        }

        public override void HandleError(BaseServiceError error)
        {
            // Retry the pending game item request a limited number of times
            if (error.ErrorCode == -1005
                && _errorCount < _maxErrorCount
                && ServiceFactory.Instance.HasInstance<ClientServices>())
            {
                // HasInstance is checked first, so before ClientServices is registered the handler
                // falls through to the notification instead of resolving it.
                BaseGameItemService gameItemService = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>();

                if (gameItemService != null && gameItemService.Status == EStatus.Requesting)
                {
                    _errorCount++;
                    gameItemService.RefreshListModels();
                    return;
                }
            }

            ErrorNotificationMessage notificationMsg = new ErrorNotificationMessage
            {
                Behaviour = EErrorBehaviour.ConnectionLost,
                Code      = error.ErrorCode,
                Service   = error.Service,
                Severity  = EErrorSeverity.Error
            };

            SendErrorMessage(error.Service, error.ErrorCode, notificationMsg);
        }
    }
}
