/*
 * Announces the turn owner and its validity as checked before turn-start effects run;
 * TurnStartStrategy checks again afterwards when it chooses the next state.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class TurnStartFlowEvent : BasePrankFlowEvent
    {
        public readonly PrankCharacter Attacker;
        public readonly bool IsValidAttacker;

        public TurnStartFlowEvent(PrankCharacter attacker, bool isValidAttacker)
        {
            Attacker = attacker;
            IsValidAttacker = isValidAttacker;
        }
    }
}
