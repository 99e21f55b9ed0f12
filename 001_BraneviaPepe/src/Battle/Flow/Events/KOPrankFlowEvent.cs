/*
 * Lists characters knocked out, built from KnockoutOutcome targets at turn start.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class KOPrankFlowEvent : BasePrankFlowEvent
    {
        public PrankCharacter[] Targets;
    }
}
