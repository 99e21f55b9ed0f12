using System.Collections.Generic;
using Pepe.Client.Services.Common.Handler;

namespace Pepe.Client.Services.Common.Executor
{
    /// <summary>
    /// One call to a service of the game server: the executors read its path, headers and body;
    /// the platform facade hands the answer back to it.
    /// </summary>
    public abstract class Request
    {
        private readonly string _servicePath;

        protected Request(string servicePath)
        {
            _servicePath = servicePath;
            Headers = new Dictionary<string, string>();
        }

        /// <summary>The service's path below the API endpoint, e.g. "PlayerProfile/GetMyProfile".</summary>
        public string ServicePath
        {
            get { return _servicePath; }
        }

        /// <summary>The API endpoint, set by the platform facade when the request is sent.</summary>
        public string Endpoint { get; set; }

        public Dictionary<string, string> Headers { get; private set; }

        /// <summary>How many times the request was sent, retries included.</summary>
        public int SubmissionCounter { get; set; }

        public string GetPath()
        {
            return Endpoint + "/" + _servicePath;
        }

        /// <summary>The request body: the binary Thrift encoding of its data, empty when it has none.</summary>
        public abstract byte[] GetRequestBuffer();

        /// <summary>
        /// Decodes an answer: 200 goes to the success callbacks; any other code (or a failed
        /// connection) becomes an error that the first handler able to handle it takes over, or
        /// else the error callback gets.
        /// </summary>
        internal abstract void Complete(bool isError, int code, byte[] data, IList<IErrorHandler> errorHandlers);
    }
}
