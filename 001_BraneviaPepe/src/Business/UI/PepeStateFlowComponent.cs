/*
 * Passes pointer clicks on to the base state flow only when SpamBlocker.IsSpamFree returns true.
 * All other clicks are ignored.
 */
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.UI.Base.Components;
using UnityEngine.EventSystems;

namespace Branevia.Pepe.Business.UI
{
    public class PepeStateFlowComponent : StateFlowComponent
    {
        public override void OnPointerClick(PointerEventData pEventData) {
            if (SpamBlocker.IsSpamFree()) {
                base.OnPointerClick(pEventData);
            }
        }
    }
}
