/*
 * Flow event marking that a maestro state began, holding that state.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class StateStartedPrankFlowEvent : BasePrankFlowEvent
	{
		public StateStartedPrankFlowEvent(EPrankMaestroStates state)
		{
			State = state;
		}

		public EPrankMaestroStates State { get; private set; }
	}
}
