/*
 * Handles a battle flow event together with the current prank model.
 */
using Branevia.Pepe.Battle.Flow.Events;
using PrankModel = Branevia.Pepe.Battle.Model.PrankModel;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler
{
    public interface IFlowEventHandler
    {
        void HandleEvent(PrankModel prankModel, BasePrankFlowEvent flowEvent);
    }
}
