/*
 * Flow event carrying the character picked as the target.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class TargetSelectedPrankFlowEvent : BasePrankFlowEvent
	{
		public PrankCharacter Target;
	}
}
