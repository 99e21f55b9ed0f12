/*
 * Base for service errors, holding an int error code and the service group it belongs to, both
 * fixed at construction.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public abstract class BaseServiceError
    {
        protected BaseServiceError(int errorCode, EServiceErrorGroup service)
        {
            ErrorCode = errorCode;
            Service = service;
        }

        public EServiceErrorGroup Service { get; private set; }

        public int ErrorCode { get; private set; }
    }
}
