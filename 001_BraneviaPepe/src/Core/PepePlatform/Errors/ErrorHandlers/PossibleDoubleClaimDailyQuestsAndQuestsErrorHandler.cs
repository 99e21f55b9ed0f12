/*
 * Claims server errors from the group for possible double claims of daily quests or quests, and
 * discards them without sending any notification. An error that fails CanHandle is reported to
 * analytics as an unhandled crash, but only when it is passed in directly.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class PossibleDoubleClaimDailyQuestsAndQuestsErrorHandler : IServiceErrorHandler
    {
        public bool CanHandle(BaseServiceError error)
        {
            return error is ServerError && error.Service == EServiceErrorGroup.PossibleDoubleClaimDailyQuestsOrQuests;
        }

        public void HandleError(BaseServiceError error)
        {
            var serverError = error as ServerError;

            if (!CanHandle(error) || serverError == null)
            {
                AnalyticsManager.Instance.TrackClientCrash(EClientCrashErrorType.UnhandledException, error);
            }
        }
    }
}
