using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers {
    /// <summary>
    /// Allows error handling from server for all mission related requests.
    /// </summary>
    public class MissionErrorHandler : BaseServiceErrorHandler  {
	
	/// <summary>
	/// Claims only server-side errors from the CharacterTask (mission) group; client-side errors go to other
	/// handlers.
	/// </summary>
	public override bool CanHandle(BaseServiceError error) {
	    return error is ServerError && error.Service == EServiceErrorGroup.CharacterTask;
	}

	public override void HandleError(BaseServiceError error) {
	    var pError = error as ServerError;
	    // The null check repeats the type test in CanHandle, so errors passed in directly without
	    // that check are tracked as unhandled crashes and never reach the player.
	    if(!CanHandle(error) || pError == null) {
		ServiceFactory.Instance.Resolve<AnalyticsFacade>().TrackClientCrash(EClientCrashErrorType.UnhandledException, error);
		return;
	    }
	    
	    var playerErrorMessage = new ErrorNotificationMessage {
		Severity = EErrorSeverity.Info,
		Behaviour = EErrorBehaviour.LogWarning,
		Code = (int)pError.ServerErrorType,
		Message = pError.Message,
		Service = error.Service
	    };
	    SendErrorMessage(EServiceErrorGroup.CharacterTask, error.ErrorCode, playerErrorMessage);
	}
    }
}
