/*
 * Classifies a client crash as an internet error, an unhandled exception or a service error.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public enum EClientCrashErrorType
    {
        InternetError,
        UnhandledException,
        ServiceError
    }
}
