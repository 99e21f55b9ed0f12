/*
 * Records that an effect knocked out its target, keeping effect, perpetrator and target through
 * the base constructor.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class KnockoutOutcome : BaseEffectOutcome
	{
		public KnockoutOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
		}

		public override string ToString()
		{
			// Only the target's id appears.
			return string.Format("KO: {0}", Target.UniqueId);
		}
	}
}
