using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// The server's clock, in milliseconds, as the global time service keeps it.
    /// </summary>
    public class GlobalTimeFacade
    {
        private IGlobalTime _globalTime;

        private IGlobalTime GlobalTime
        {
            get { return _globalTime ?? (_globalTime = ServiceFactory.Instance.Resolve<ClientServices>().Get<IGlobalTime>()); }
        }

        public long ServerTime()
        {
            return GlobalTime.ServerTime();
        }

        /// <summary>
        /// Seconds from the server's now to the given server timestamp (milliseconds); negative once
        /// it has passed.
        /// </summary>
        public float GetDifferenceInSeconds(long timestamp)
        {
            return (timestamp - ServerTime()) / 1000f;
        }
    }
}
