/*
 * Builds a BaseServiceError from an error group and a client error type.
 */
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Common.Decoupling
{
    public interface IServiceErrorFactory
    {
        BaseServiceError GetServiceError(EServiceErrorGroup eServiceErrorGroup, EClientErrorType eClientErrorType);
    }
}
