/*
 * Carries one flag, Busy, for whoever listens for this message.
 */
namespace Branevia.Pepe.Core.PepePlatform.Executor
{
    public class NetworkBusyStateMessage
    {
        public bool Busy;
    }
}
