/*
 * Opens the battle by announcing all characters, then runs BattleStart passives and passes on
 * their events before handing over to Tick.
 */
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class BattleStartStrategy : BaseStateStrategy
    {

        public BattleStartStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.BattleStart)
        {
        }

        protected override void InternalHandleState()
        {
            AddFlowEvent(new BattleStartFlowEvent(_prankModel.AllCharacters));

            using (PrankStateContext context = new PrankStateContext(_prankModel))
            {
                _prankModel.PassiveHandler.RunPassives(context, EActivationMoment.BattleStart);

                // Events are copied into the flow list before the context is disposed at the end
                // of the using block.
                AddFlowEvent(context.Events);
            }
        }

        protected override EPrankFlowState GetNextState()
        {
            return EPrankFlowState.Tick;
        }
    }
}
