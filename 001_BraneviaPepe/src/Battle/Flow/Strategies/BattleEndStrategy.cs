/*
 * Final state: it adds no events of its own, so its only output is the change to None, which
 * PrankFlow has no strategy for.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class BattleEndStrategy : BaseStateStrategy
    {
        public BattleEndStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.BattleEnd)
        {
        }

        protected override void InternalHandleState()
        {
        }

        protected override EPrankFlowState GetNextState()
        {
            return EPrankFlowState.None;
        }
    }
}
