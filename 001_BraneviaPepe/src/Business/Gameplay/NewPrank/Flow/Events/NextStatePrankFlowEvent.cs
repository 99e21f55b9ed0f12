/*
 * Flow event naming the maestro state to move to next, fixed at construction.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class NextStatePrankFlowEvent : BasePrankFlowEvent
	{
		public NextStatePrankFlowEvent(EPrankMaestroStates nextState)
		{
			NextState = nextState;
		}

		public EPrankMaestroStates NextState { get; private set; }
	}
}
