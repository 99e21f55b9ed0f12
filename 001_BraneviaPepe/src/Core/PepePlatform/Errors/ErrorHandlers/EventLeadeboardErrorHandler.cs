/*
 * Reports each error in the event leaderboard group as a critical error notification, passing the
 * error's own code and service through unchanged with a fixed message.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
	public class EventLeadeboardErrorHandler : BaseServiceErrorHandler
	{
		public override bool CanHandle(BaseServiceError error)
		{
			return error.Service == EServiceErrorGroup.EventLeaderboard;
		}

		public override void HandleError(BaseServiceError error)
		{
			// The notification Code copies ErrorCode as is, with no remapping.
			SendErrorMessage(error.Service, error.ErrorCode, new ErrorNotificationMessage
				{
					Behaviour = EErrorBehaviour.CriticalError, 
					Code = error.ErrorCode, 
					Service = error.Service, 
					Severity = EErrorSeverity.Error,
					Message = "Event Leaderboard Error"
				});
		}
	}
}
