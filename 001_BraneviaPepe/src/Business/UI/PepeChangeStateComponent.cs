using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.UI.Base.Components;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// A change state component that calls its Execute() method only if SpamBlocker.IsSpamFree() is true.
    /// </summary>
    public class PepeChangeStateComponent : ChangeStateComponent
    {
        /// <summary>
        /// By default the state change is deferred to the end of the frame instead of running
        /// inside the click.
        /// </summary>
        [SerializeField] private bool _callExecuteAtEndOfFrame = true;
        
        protected override void Execute() {
            // Clicks rejected by SpamBlocker are dropped and not queued for later.
            if (SpamBlocker.IsSpamFree()) {
                if (_callExecuteAtEndOfFrame) {
                    EventProxy.InvokeAtEndOfFrame(base.Execute);
                } else {
                    base.Execute();
                }
            }
        }
    }
}
