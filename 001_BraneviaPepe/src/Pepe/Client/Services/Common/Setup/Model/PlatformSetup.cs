using Pepe.Client.Services.Common.Executor.Factory;

namespace Pepe.Client.Services.Common.Setup.Model
{
    /// <summary>
    /// What the platform facade needs to talk to the game server: the API endpoint every service
    /// path is appended to, and the factory of the executors that send the requests.
    /// </summary>
    public class PlatformSetup
    {
        public string Endpoint { get; private set; }

        public IRequestExecutorFactory ExecutorFactory { get; private set; }

        public PlatformSetup(string endpoint, IRequestExecutorFactory executorFactory)
        {
            Endpoint = endpoint;
            ExecutorFactory = executorFactory;
        }
    }
}
