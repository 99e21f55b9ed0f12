/*
 * A service error raised on the client, keyed by a client error type and always carrying ErrorCode
 * -1.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors {
    public class ClientError : BaseServiceError
    {
        public ClientError(EServiceErrorGroup service, EClientErrorType type) : base(-1, service)
        {
            ErrorType = type;
        }

        public EClientErrorType ErrorType { get; private set; }
    }
}
