/*
 * Flow event that carries an array of effect outcomes in Outcomes.
 */
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class OutOfTurnOutcomesPrankFlowEvent : BasePrankFlowEvent
    {
        public BaseEffectOutcome[] Outcomes;
    }
}
