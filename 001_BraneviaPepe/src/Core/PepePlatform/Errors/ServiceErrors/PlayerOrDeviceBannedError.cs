/*
 * Marks a service error as a player or device ban, passing both values to the base.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class PlayerOrDeviceBannedError : BaseServiceError
    {
        public PlayerOrDeviceBannedError(int error, EServiceErrorGroup service) : base(error, service)
        {
        }
    }
}
