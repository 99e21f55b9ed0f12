/*
 * Flow event listing, as an array, the characters knocked out together.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class KOPrankFlowEvent : BasePrankFlowEvent
	{
		public PrankCharacter[] Targets;
	}
}
