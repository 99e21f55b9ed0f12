/*
 * Turns a StoreError into an error-level notification with the store-error behaviour, using the
 * purchase result as the code and the store's message as the text. Any other error that reaches
 * HandleError is reported to analytics as an unhandled client crash, and nothing is sent.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class StoreErrorHandler : BaseServiceErrorHandler
    {
        public override bool CanHandle(BaseServiceError error)
        {
            return error is StoreError;
        }

        public override void HandleError(BaseServiceError error)
        {
            var storeError = error as StoreError;
            if (!CanHandle(error) || storeError == null)
            {
                AnalyticsManager.Instance.TrackClientCrash(EClientCrashErrorType.UnhandledException, error);
                return;
            }

            // The purchase result enum is cast to int for Code, while the error's own code goes in
            // the argument.
            SendErrorMessage(error.Service, error.ErrorCode, new ErrorNotificationMessage
            {
                Severity = EErrorSeverity.Error,
                Behaviour = EErrorBehaviour.StoreError,
                Code = (int)storeError.PurchaseProductResult,
                Message = storeError.Message,
                Service = error.Service
            });
        }
    }
}
