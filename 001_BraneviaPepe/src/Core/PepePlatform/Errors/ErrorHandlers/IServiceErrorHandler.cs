/*
 * CanHandle decides whether this handler accepts a BaseServiceError, and HandleError processes it.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
	public interface IServiceErrorHandler
	{
		bool CanHandle(BaseServiceError error);

		void HandleError(BaseServiceError error);
	}
}
