using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Thrift.Protocol;

namespace Pepe.Client.Services.Common.Handler
{
    /// <summary>
    /// A handler registered on the platform facade. The first one that can handle an error answer
    /// takes the request over (it retries it or calls its error callback); when none can, the
    /// facade calls the request's error callback itself.
    /// </summary>
    public interface IErrorHandler
    {
        bool CanHandle(ErrorResponse error);

        void Handle<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR : TBase where TE : ErrorResponse;
    }
}
