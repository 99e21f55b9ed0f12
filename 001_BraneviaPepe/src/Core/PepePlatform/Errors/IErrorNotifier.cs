/*
 * Single entry point for reporting a BaseServiceError.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Errors
{
    public interface IErrorNotifier
    {
        void NotifyServiceError(BaseServiceError error);
    }
}
