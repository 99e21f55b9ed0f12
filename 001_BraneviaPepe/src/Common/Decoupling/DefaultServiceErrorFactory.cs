/*
 * Forwards service error creation to the ServiceErrorFactory singleton, passing the error group
 * and client error type through unchanged.
 */
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultServiceErrorFactory : IServiceErrorFactory
    {
        public BaseServiceError GetServiceError(EServiceErrorGroup eServiceErrorGroup, EClientErrorType eClientErrorType)
        {
            return ServiceErrorFactory.Instance.GetServiceError(eServiceErrorGroup, eClientErrorType);
        }
    }
}
