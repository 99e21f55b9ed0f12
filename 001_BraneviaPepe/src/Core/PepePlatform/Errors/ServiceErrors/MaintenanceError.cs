/*
 * Marks a service error as maintenance, passing both values to the base.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class MaintenanceError : BaseServiceError
    {
        public MaintenanceError(int error, EServiceErrorGroup service) : base(error, service)
        {
        }
    }
}
