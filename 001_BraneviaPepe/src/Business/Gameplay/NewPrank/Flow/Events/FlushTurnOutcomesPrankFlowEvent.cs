/*
 * Flow event carrying a batch of effect outcomes to be flushed for the turn.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class FlushTurnOutcomesPrankFlowEvent : BasePrankFlowEvent
	{
		public IEffectOutcome[] EffectOutcomesToFlush;
	}
}
