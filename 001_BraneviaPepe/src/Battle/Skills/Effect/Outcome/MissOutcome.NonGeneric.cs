/*
 * Abstract base for misses; only subclasses can construct it, forwarding effect, perpetrator and
 * target upward.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public abstract class MissOutcome : BaseEffectOutcome
	{
		protected MissOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
		}
	}
}
