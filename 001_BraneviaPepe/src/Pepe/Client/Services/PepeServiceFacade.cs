using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Common.Setup.Model;
using Thrift.Protocol;

namespace Pepe.Client.Services
{
    /// <summary>
    /// Sends the requests over HTTP through the executors of the setup's factory: binary Thrift
    /// bodies POSTed to endpoint + service path. In Queued and SequentialExecution mode one
    /// request is in flight at a time and the next starts when its answer has been handled; in
    /// Concurrent mode each starts at once. The executors report on the engine's frame loop.
    /// </summary>
    public class PepeServiceFacade : PepePlatformFacade
    {
        public const string AccessTokenHeader = "X-Access-Token";
        public const string DataModelVersionHeader = "X-Data-Model-Version";

        private readonly List<Request> _queue = new List<Request>();
        private readonly List<IErrorHandler> _errorHandlers = new List<IErrorHandler>();
        private PlatformSetup _setup;
        private ERequestQueueMode _requestQueueMode = ERequestQueueMode.Queued;
        private readonly HashSet<Request> _inFlightQueued = new HashSet<Request>();
        private bool _suspended;
        private string _serverTime;

        public override ERequestQueueMode RequestQueueMode
        {
            get { return _requestQueueMode; }
            set
            {
                _requestQueueMode = value;
                Pump();
            }
        }

        public override void Setup(PlatformSetup setup)
        {
            _setup = setup;
        }

        public override void MakeRequest<TR, TE>(Request<TR, TE> request, bool autoAuthToken = false)
        {
            if (autoAuthToken)
            {
                Send(request, false);
                return;
            }

            _queue.Add(request);
            Pump();
        }

        public override void AddToTopOfQueue<TR, TE>(Request<TR, TE> request)
        {
            _queue.Insert(0, request);
            Pump();
        }

        public override void Suspend()
        {
            _suspended = true;
        }

        public override void Resume()
        {
            _suspended = false;
            Pump();
        }

        public override void RegisterErrorHandler(IErrorHandler errorHandler)
        {
            _errorHandlers.Add(errorHandler);
        }

        public override string GetServerTimeFromService()
        {
            return _serverTime;
        }

        /// <summary>Drops the queued requests and the login, as on a restart of the game.</summary>
        public void Reset()
        {
            _queue.Clear();
            _inFlightQueued.Clear();
            _suspended = false;
            AccessToken = null;
        }

        private void Pump()
        {
            while (!_suspended && _queue.Count > 0 && _setup != null &&
                   (_requestQueueMode == ERequestQueueMode.Concurrent || _inFlightQueued.Count == 0))
            {
                var request = _queue[0];
                _queue.RemoveAt(0);
                Send(request, true);
            }
        }

        private void Send(Request request, bool fromQueue)
        {
            request.Endpoint = _setup.Endpoint;
            request.SubmissionCounter++;
            if (!string.IsNullOrEmpty(AccessToken))
            {
                request.Headers[AccessTokenHeader] = AccessToken;
            }

            if (!string.IsNullOrEmpty(DataModelVersion))
            {
                request.Headers[DataModelVersionHeader] = DataModelVersion;
            }

            if (fromQueue)
            {
                _inFlightQueued.Add(request);
            }

            var executor = _setup.ExecutorFactory.CreateExecutor();
            executor.Prepare(request);
            executor.AddExecutorDoneListener(OnExecutorDone);
            executor.Execute();
        }

        private void OnExecutorDone(Request request, IRequestExecutor executor)
        {
            // An executor that gave up before the answer came reports code 306 and no data.
            var isError = !executor.IsDone() || executor.IsError();
            var code = executor.GetResponseCode();
            var data = executor.IsDone() ? executor.GetData() : null;
            if (!string.IsNullOrEmpty(executor.ServerTime))
            {
                _serverTime = executor.ServerTime;
            }

            executor.Dispose();
            try
            {
                request.Complete(isError, code, data, _errorHandlers);
            }
            finally
            {
                _inFlightQueued.Remove(request);
                Pump();
            }
        }
    }
}
