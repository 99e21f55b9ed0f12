/*
 * Flow event for a counter, pairing the countering character with its counter outcome.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class CounterPrankFlowEvent : BasePrankFlowEvent
	{
		public PrankCharacter Source;
		public CounterOutcome Outcome;
	}
}
