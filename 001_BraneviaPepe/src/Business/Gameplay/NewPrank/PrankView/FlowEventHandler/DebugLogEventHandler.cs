using Branevia.Pepe.Battle.Flow.Events;
using UnityEngine;
using PrankModel = Branevia.Pepe.Battle.Model.PrankModel;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler
{
    /// <summary>
    /// The flow event handler of the battle view without a scene: it only writes the events to the
    /// log.
    /// </summary>
    public class DebugLogEventHandler : IFlowEventHandler
    {
        public void HandleEvent(PrankModel prankModel, BasePrankFlowEvent flowEvent)
        {
            Debug.Log("[DebugLogEventHandler] " + flowEvent.GetType().Name);
        }
    }
}
