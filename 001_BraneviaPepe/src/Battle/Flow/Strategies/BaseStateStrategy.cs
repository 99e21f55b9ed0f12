/*
 * Template for one flow state: HandleState points AddFlowEvent at the caller's list and runs the
 * subclass's work. It then appends a StateChangePrankFlowEvent to whatever GetNextState returns.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public abstract class BaseStateStrategy
    {
        public readonly EPrankFlowState State;
        protected PrankModel _prankModel;
        private List<BasePrankFlowEvent> _eventList;

        protected BaseStateStrategy(PrankModel prankModel, EPrankFlowState state)
        {
            State = state;
            _prankModel = prankModel;
        }

        /// <summary>
        /// Works only during HandleState, because _eventList is assigned there.
        /// </summary>
        protected void AddFlowEvent(BasePrankFlowEvent flowEvent)
        {
            _eventList.Add(flowEvent);
        }
        
        protected void AddFlowEvent(List<BasePrankFlowEvent> flowEvents)
        {
            _eventList.AddRange(flowEvents);
        }

        public void HandleState(List<BasePrankFlowEvent> events)
        {
            _eventList = events;
            
            InternalHandleState();
            // GetNextState runs after InternalHandleState, so it sees the model as that work left
            // it.
            AddFlowEvent(new StateChangePrankFlowEvent(State, GetNextState()));
        }

        protected abstract EPrankFlowState GetNextState();

        protected abstract void InternalHandleState();
    }
}
