/*
 * Carries the outcomes produced by turn start or turn end hooks.
 */
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class FlushTurnOutcomesPrankFlowEvent : BasePrankFlowEvent
    {
        public BaseEffectOutcome[] EffectOutcomesToFlush;
    }
}
