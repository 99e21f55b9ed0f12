/*
 * Flow event marking that a maestro state finished, holding that state.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{ 
	public class StateEndedPrankFlowEvent : BasePrankFlowEvent
	{
		public StateEndedPrankFlowEvent(EPrankMaestroStates state)
		{
			State = state;
		}

		public EPrankMaestroStates State { get; private set; }
	}
}
