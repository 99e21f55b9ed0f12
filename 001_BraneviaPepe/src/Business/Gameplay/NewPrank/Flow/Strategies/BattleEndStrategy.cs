/*
 * Final state: it does no work and returns None, so HandleState emits only the start and end
 * events and no next state.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class BattleEndStrategy : BaseStateStrategy
    {
        public BattleEndStrategy(PrankModel prankModel) : base(prankModel, EPrankMaestroStates.BattleEnd)
        {
        }

        protected override void InternalHandleState()
        {
        }
        
        protected override EPrankMaestroStates GetNextState()
        {
            return EPrankMaestroStates.None;
        }
    }
}
