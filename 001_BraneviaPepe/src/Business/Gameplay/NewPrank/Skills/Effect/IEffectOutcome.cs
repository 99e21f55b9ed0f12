/*
 * One result of an effect: the originating effect, the perpetrator, the target and a feedback
 * step.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect
{
	public interface IEffectOutcome
	{
		IEffect OriginatingEffect { get; }
		PrankCharacter Perpetrator { get; }
		PrankCharacter Target { get; }
		int FeedbackStep { get; }
	}
}
