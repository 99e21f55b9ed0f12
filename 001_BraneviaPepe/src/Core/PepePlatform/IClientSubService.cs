/*
 * Abstract base for client sub-services owned by a ClientServices parent, which is given in the
 * constructor and receives critical errors through NotifyCriticalError. Subclasses implement
 * Initialize and AfterInitialize and set the status flags, and Dispose puts Status back to
 * Uninitialized.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform
{
    public abstract class IClientSubService : IDisposable
    {
        protected readonly ClientServices _parent;
        public abstract void Initialize();
        public abstract void AfterInitialize();

        protected IClientSubService(ClientServices pParent)
        {
            _parent = pParent;
        }

        public EStatus Status { get; protected set; }
        public bool Initialized { get; protected set; }
        public bool AnalyticsInitComplete { get; protected set; }
        public bool AnalyticsInitSuccess { get; protected set; }

        protected void NotifyCriticalError(BaseServiceError error)
        {
            _parent.CriticalError(this, error);
        }

        public virtual void Dispose()
        {
            Status = EStatus.Uninitialized;
        }
    }
}
