using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Common.Setup.Model;
using Thrift.Protocol;

namespace Pepe.Client.Services
{
    /// <summary>
    /// The game's way to the game server: every service request goes through MakeRequest of the
    /// one instance, which the server facade (<see cref="PepeServiceFacade"/>) is.
    /// </summary>
    public abstract class PepePlatformFacade
    {
        private static PepePlatformFacade _instance;

        public static PepePlatformFacade Instance()
        {
            return _instance ?? (_instance = new PepeServiceFacade());
        }

        /// <summary>Sent with every request once the login gave it.</summary>
        public string AccessToken { get; set; }

        /// <summary>The version of the static data model the client holds, sent with every request.</summary>
        public string DataModelVersion { get; set; }

        public abstract ERequestQueueMode RequestQueueMode { get; set; }

        public abstract void Setup(PlatformSetup setup);

        /// <summary>
        /// Sends the request as the queue mode says. A request that sees to its auth token itself
        /// (<paramref name="autoAuthToken"/>: the logins, and the requests an error handler sends
        /// again) is sent at once, past the queue and a suspension, so a token refresh can go out
        /// while the queue waits for it.
        /// </summary>
        public abstract void MakeRequest<TR, TE>(Request<TR, TE> request, bool autoAuthToken = false) where TR : TBase where TE : ErrorResponse;

        /// <summary>Puts the request first in the queue, to be sent when the queue runs.</summary>
        public abstract void AddToTopOfQueue<TR, TE>(Request<TR, TE> request) where TR : TBase where TE : ErrorResponse;

        /// <summary>Stops sending queued requests until Resume.</summary>
        public abstract void Suspend();

        public abstract void Resume();

        public abstract void RegisterErrorHandler(IErrorHandler errorHandler);

        /// <summary>The server time (ms) that the last answer carried.</summary>
        public abstract string GetServerTimeFromService();
    }
}
