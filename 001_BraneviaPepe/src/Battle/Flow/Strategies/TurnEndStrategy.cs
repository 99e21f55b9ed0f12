/*
 * Runs the turn owner's end-of-turn hook and reports what it produced, then runs TurnEnd passives
 * that can see those outcomes.
 */
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class TurnEndStrategy : BaseStateStrategy
    {
        public TurnEndStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.TurnEnd)
        {
        }

        protected override void InternalHandleState()
        {
            using (PrankStateContext context = new PrankStateContext(_prankModel))
            {
                _prankModel.TurnOwner.OnTurnEnd(context);

                // Nothing is emitted when the hook produced no outcomes.
                if (context.NewOutcomes.Count > 0)
                {
                    AddFlowEvent(new FlushTurnOutcomesPrankFlowEvent()
                        { EffectOutcomesToFlush = context.NewOutcomes.ToArray()});
                }

                using (PrankStateContext passiveContext = new PrankStateContext(_prankModel))
                {
                    // Seeding CurrentOutcomes with the hook's outcomes lets TurnEnd passives react
                    // to them.
                    passiveContext.CurrentOutcomes.AddRange(context.NewOutcomes);

                    _prankModel.PassiveHandler.RunPassives(passiveContext, EActivationMoment.TurnEnd);

                    AddFlowEvent(passiveContext.Events);
                }
            }
        }

        protected override EPrankFlowState GetNextState()
        {
            if (_prankModel.FlowValidator.IsBattleOver)
            {
                return EPrankFlowState.BattleEnd;
            }
            
            // A character that is still ready after this turn starts its turn right away, with no
            // further tick; otherwise the timers advance in Tick.
            return _prankModel.GetFirstReadyCharacter() == null ? EPrankFlowState.Tick : EPrankFlowState.TurnStart;
        }        
    }
}
