/*
 * Base for one step of the battle state machine. HandleState collects the events a state produces
 * and names the state that comes next. Subclasses put their work in InternalHandleState and their
 * transition in GetNextState.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public abstract class BaseStateStrategy
    {
        /// <summary>
        /// These shared zero-capacity lists are passed to skill and passive calls when there are no
        /// earlier outcomes or condition evaluations to give.
        /// </summary>
        protected static readonly List<IEffectOutcome> _emptyOutcomeList;
        protected static readonly List<ConditionEvaluation> _emptyEvaluationList;
        /// <summary>
        /// The list is static, so one list is shared by every strategy instance. The enumerable
        /// that HandleState returns is this list, and the next HandleState call on any strategy
        /// clears it.
        /// </summary>
        private static readonly List<BasePrankFlowEvent> _eventList;

        protected PrankModel _prankModel;

        public EPrankMaestroStates State { get { return _state; } }

        private readonly EPrankMaestroStates _state;

        static BaseStateStrategy()
        {
            _eventList = new List<BasePrankFlowEvent>();
            _emptyOutcomeList = new List<IEffectOutcome>(0);
            _emptyEvaluationList = new List<ConditionEvaluation>(0);
        }

        protected BaseStateStrategy(PrankModel prankModel, EPrankMaestroStates state)
        {
            _prankModel = prankModel;
            _state = state;
        }

        protected void AddFlowEvent(BasePrankFlowEvent flowEvent)
        {
            _eventList.Add(flowEvent);
        }

        protected void AddFlowEvent(IEnumerable<BasePrankFlowEvent> flowEvents)
        {
            _eventList.AddRange(flowEvents);
        }

        public IEnumerable<BasePrankFlowEvent> HandleState()
        {
            _eventList.Clear();

            AddFlowEvent(new StateStartedPrankFlowEvent(_state));
            InternalHandleState();
            AddFlowEvent(new StateEndedPrankFlowEvent(_state));

            // GetNextState runs after InternalHandleState, so it sees the model as this state left
            // it. When it returns None, no NextState event is added; BattleEnd relies on this.
            var nextState = GetNextState();
            if (nextState != EPrankMaestroStates.None)
            {
                AddFlowEvent(new NextStatePrankFlowEvent(nextState));
            }

            return _eventList;
        }

        protected abstract EPrankMaestroStates GetNextState();
        protected abstract void InternalHandleState();
    }
}
