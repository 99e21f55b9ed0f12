/*
 * Marks a service error as a lost connection, passing both values to the base.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class ConnectionLostError : BaseServiceError
    {
        public ConnectionLostError(int error, EServiceErrorGroup service) : base(error, service)
        {
        }
    }
}
