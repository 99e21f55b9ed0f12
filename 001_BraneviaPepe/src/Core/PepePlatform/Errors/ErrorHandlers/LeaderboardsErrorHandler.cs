using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Pepe.Client.Services.Transport.error;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    /// <summary>
    /// This service is called when users 'double tapped' on the 'Claim all rewards' button.
    /// This should never crash game because we must show leaderboard but its rewards cannot
    /// be claimed in client.
    /// </summary>
    public class LeaderboardsErrorHandler : BaseServiceErrorHandler
    {
        /// <summary>
        /// Restricted to Leaderboard server errors so the already-claimed case below is never
        /// turned into a popup.
        /// </summary>
        public override bool CanHandle(BaseServiceError error)
        {
            return error.Service == EServiceErrorGroup.Leaderboard
            && error is ServerError;
        }

        public override void HandleError(BaseServiceError error)
        {
            var serverError = error as ServerError;
            if (null == serverError)
            {
                Debug.LogError("This error can not be handled by the Leaderboard Error Handler");
                return;
            }
            
            // A second claim of promotion rewards only logs a warning and sends no notification,
            // which keeps the leaderboard usable after a double tap.
            if (serverError.ServerErrorType == TECustomErrorType.LEADERBOARDS_PROMOTION_REWARDS_ALREADY_CLAIMED)
            {
                Debug.LogWarning($"[{nameof(LeaderboardsErrorHandler)}] LeaderboardsPromotionRewardsAlreadyCaimed ignored.");
                return;
            }

            SendErrorMessage(error.Service, error.ErrorCode, new ErrorNotificationMessage
            {
                Severity = EErrorSeverity.Error,
                Behaviour = EErrorBehaviour.AmendableError,
                Code = (int)serverError.ServerErrorType,
                Message = serverError.Message ?? string.Empty
            });
        }
    }
}
