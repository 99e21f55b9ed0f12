/*
 * Maps crate server errors to a UI behaviour and raises that behaviour through SendErrorMessage;
 * most error types also refresh client state as a side effect. The notification's Code is the
 * server error type, while the code passed for logging is the error's own ErrorCode.
 */
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Revenge;
using Frictionless;
using Pepe.Client.Services.Transport.error;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class CrateErrorHandler: BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error.Service == EServiceErrorGroup.Crate && error is ServerError;
        }

        public override void HandleError(BaseServiceError error)
        {
            ServerError serverError = error as ServerError;

            // This cannot be null once CanHandle has passed; the check only matters for direct
            // calls.
            if (serverError == null)
            {
                Debug.LogError("This error can not be handled by the Crate Error Handler");
                return;
            }

            EErrorBehaviour errorBehaviour = GetBehaviour(serverError);

            ErrorNotificationMessage notificationMsg = new ErrorNotificationMessage
            {
                Severity  = EErrorSeverity.Error,
                Behaviour = errorBehaviour,
                Code      = (int)serverError.ServerErrorType,
                Message   = string.IsNullOrEmpty(serverError.Message) ? string.Empty : serverError.Message
            };

            // None of the behaviours GetBehaviour returns is LogWarning or CriticalError, so
            // SendErrorMessage raises this notification without logging it.
            SendErrorMessage(error.Service, error.ErrorCode, notificationMsg);
        }

        /// <summary>
        /// Besides choosing the behaviour, most cases trigger a refresh. Already opened clears the
        /// inventory and reloads the revenge list. Not ready, already stolen, under attack and the
        /// default case reload the crates list. Running out of time, not available and already
        /// succeeded change nothing.
        /// </summary>
        private EErrorBehaviour GetBehaviour(ServerError error)
        {
            switch (error.ServerErrorType)
            {
                case TECustomErrorType.CRATE_ALREADY_OPENED:
                    {
                        ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().CleanUp();
                        ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>().GetRevengeList();
                        return EErrorBehaviour.CrateAlreadyOpened;
                    }

                case TECustomErrorType.CRATE_NOT_READY:
                    {
                        ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>().RequestCratesList();
                        return EErrorBehaviour.CrateAlreadyOpened;
                    }

                case TECustomErrorType.CRATE_ALREADY_STOLEN:
                    {
                        ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>().RequestCratesList();
                        return EErrorBehaviour.CrateAlreadyStolen;
                    }

                case TECustomErrorType.USER_UNDER_ATTACK:
                    {
                        ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>().RequestCratesList();
                        return EErrorBehaviour.CrateUnderAttack;
                    }

                case TECustomErrorType.CRATE_BATTLE_RUNNING_OUT_OF_TIME:
                    {
                        return EErrorBehaviour.TimeIsUp;
                    }

                // Both types share one behaviour and request no refresh.
                case TECustomErrorType.CRATE_NOT_AVAILABLE:
                case TECustomErrorType.ATTEMPT_ALREADY_SUCCEEDED:
                    {
                        return EErrorBehaviour.BattleCrateNotAvailable;
                    }

                default:
                    {
                        // Any unlisted error type still reloads the crates list and is shown as
                        // amendable.
                        ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>().RequestCratesList();
                        return EErrorBehaviour.AmendableError;
                    }
            }
        }
    }
}
