/*
 * Reports the currently selected target as a flow event and always moves on to Prank.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class WaitForInputStrategy : BaseStateStrategy
    {
        public WaitForInputStrategy(PrankModel prankModel) : base(prankModel, EPrankMaestroStates.WaitForInput)
        {
        }
        
        protected override void InternalHandleState()
        {
            // SelectedTarget is read from the model as it is; this state neither chooses nor
            // checks it.
            AddFlowEvent(new TargetSelectedPrankFlowEvent { Target = _prankModel.SelectedTarget });
        }

        protected override EPrankMaestroStates GetNextState()
        {
            return EPrankMaestroStates.Prank;
        }
    }
}
