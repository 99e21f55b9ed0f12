/*
 * Handles a single battle flow event, received as its base event type.
 */
using Branevia.Pepe.Battle.Flow.Events;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler.EventProcessors
{
	public interface IFlowEventProcessor
	{
		void ProcessEvent(BasePrankFlowEvent flowEvent);
	}
}
