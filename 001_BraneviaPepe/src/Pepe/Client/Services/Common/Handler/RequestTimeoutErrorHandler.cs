using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Thrift.Protocol;

namespace Pepe.Client.Services.Common.Handler
{
    /// <summary>
    /// Handles a 408 (the server timed the request out): the request is sent again first in the
    /// queue, up to MaxRetry times in all, after which its error callback gets the error.
    /// </summary>
    public class RequestTimeoutErrorHandler : IErrorHandler
    {
        public const int RequestTimeoutCode = 408;

        private const int MaxRetry = 3;

        public bool CanHandle(ErrorResponse error)
        {
            return error.Code == RequestTimeoutCode;
        }

        public void Handle<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR : TBase where TE : ErrorResponse
        {
            if (request.SubmissionCounter >= MaxRetry)
            {
                request.OnErrorCallback((TE)error);
                return;
            }

            PepePlatformFacade.Instance().AddToTopOfQueue(request);
        }
    }
}
