/*
 * Base class for server time services. Subclasses supply ServerTime and report changes through
 * TriggerUpdateEvent.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.GlobalTime
{
    public abstract class IGlobalTime : IClientSubService
    {
        protected IGlobalTime(ClientServices pParent) : base(pParent)
        { }

        public abstract long ServerTime();

        public bool InSync { get; protected set; }

        public event Action<long> OnGlobalTimeUpdated;

        /// <summary>
        /// Subscribers get the change, not the new time: 1000 followed by 1500 gives 500.
        /// </summary>
        protected void TriggerUpdateEvent(long deprecatedTime, long updatedTime)
        {
            if (OnGlobalTimeUpdated == null)
            {
                return;
            }

            OnGlobalTimeUpdated(updatedTime - deprecatedTime);
        }
    }
}
