/*
 * Marks the start of a counter; PrankStrategy emits it ahead of the counter skill's own events.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class CounterPrankFlowEvent : BasePrankFlowEvent
    {
        public PrankCharacter Source;
        public CounterOutcome Outcome; 
    }
}
