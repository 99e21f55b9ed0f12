/*
 * Flow event naming the character whose action timer is pinged.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class PingActionTimerPrankFlowEvent : BasePrankFlowEvent
	{
		public PrankCharacter Character;
	}
}
