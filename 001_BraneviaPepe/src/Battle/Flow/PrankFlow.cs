/*
 * Drives one battle as a state machine: each state maps to a strategy that shares one PrankModel.
 * ChangeState runs that strategy and raises FlowEvent for each event it produced, in order.
 * ChangeState does not move on to the next state itself. The last event from every strategy is a
 * StateChangePrankFlowEvent naming the next state, and the caller must call ChangeState again with
 * that state.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Events;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Flow.Strategies;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Flow
{
    internal class PrankFlow
    {
        public event PrankFlowEventHandler FlowEvent;
        private readonly Dictionary<EPrankFlowState, BaseStateStrategy> _stateStrategies;

        public PrankFlow(PrankModel prankModel)
        {
            _stateStrategies = new Dictionary<EPrankFlowState, BaseStateStrategy>()
            {
                {EPrankFlowState.BattleStart, new BattleStartStrategy(prankModel)},
                {EPrankFlowState.Tick, new TickStrategy(prankModel)},
                {EPrankFlowState.TurnStart, new TurnStartStrategy(prankModel)},
                {EPrankFlowState.WaitForInput, new WaitForInputStrategy(prankModel)},
                {EPrankFlowState.Prank, new PrankStrategy(prankModel)},
                {EPrankFlowState.TurnEnd, new TurnEndStrategy(prankModel)},
                { EPrankFlowState.BattleEnd, new BattleEndStrategy(prankModel) }                  
            };
        }

        public void StartBattle()
        {
            ChangeState(EPrankFlowState.BattleStart);
        }

        public void ChangeState(EPrankFlowState state)
        {
            BaseStateStrategy strategy;
            // States that have no strategy, such as None after BattleEnd, are ignored and raise no
            // events.
            if (!_stateStrategies.TryGetValue(state, out strategy))
            {
                return;
            }
            
            // The pooled list is released once dispatch finishes; handlers only ever receive
            // single events.
            using (var list = PooledList<BasePrankFlowEvent>.Get())
            {
                strategy.HandleState(list);
                for (int i = 0; i < list.Count; i++)
                {
                    if (FlowEvent != null) FlowEvent(this, new PrankFlowEventArgs(list[i]));
                }
            }
        }
    }
}
