/*
 * A service error raised by the server, holding the server's custom error type and message; its
 * ErrorCode is always 299.
 */
using Pepe.Client.Services.Transport.error;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class ServerError : BaseServiceError
    {
        public ServerError(EServiceErrorGroup service, TECustomErrorType serverErrorType, string message)
            : base(299, service)
        {
            ServerErrorType = serverErrorType;
            Message = message;
        }

        public TECustomErrorType ServerErrorType { get; private set; }

        public string Message { get; private set; }

    }
}
