/*
 * Wraps one flow event so PrankFlow can hand it to FlowEvent subscribers, one instance per event.
 */
using Branevia.Pepe.Battle.Flow.Events;

namespace Branevia.Pepe.Battle.Events
{
    public sealed class PrankFlowEventArgs
    {
        public readonly BasePrankFlowEvent PrankFlowEvent;

        public PrankFlowEventArgs(BasePrankFlowEvent prankFlowEvent)
        {
            PrankFlowEvent = prankFlowEvent;
        }
    }
}
