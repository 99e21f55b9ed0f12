/*
 * Opening state: announces all characters, resets passives, runs those that trigger at battle
 * start, then moves to Tick.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class BattleStartStrategy : BaseStateStrategy
    {
        public BattleStartStrategy(PrankModel prankModel) : base(prankModel, EPrankMaestroStates.BattleStart)
        {
        }

        protected override void InternalHandleState()
        {
            AddFlowEvent(new BattleStartFlowEvent(_prankModel.AllCharacters));

            // Passives are reset, queued with no outcomes and no owner, and only executed by
            // RunPassives. Their events therefore come after the battle start event.
            PassiveManager.ResetPassiveSkills();
            PassiveManager.QueuePassiveSkills(EActivationMoment.BattleStart, _emptyOutcomeList, null);

            var passiveEvents = PassiveManager.RunPassives();
            AddFlowEvent(passiveEvents);
        }

        protected override EPrankMaestroStates GetNextState()
        {
            return EPrankMaestroStates.Tick;
        }
    }
}
