/*
 * BaseStateStrategy.HandleState appends this event last, pairing the handled state with the state
 * GetNextState chose; BattleEnd pairs with None.
 */
namespace Branevia.Pepe.Battle.Flow.Events
{
    public class StateChangePrankFlowEvent : BasePrankFlowEvent
    {
        public readonly EPrankFlowState FromState;
        public readonly EPrankFlowState ToState;

        public StateChangePrankFlowEvent(EPrankFlowState from, EPrankFlowState to)
        {
            FromState = from;
            ToState = to;
        }
    }
}
