/*
 * Records that a target dodged a perpetrator's effect, keeping all three through the base
 * constructor.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class DodgeOutcome : BaseEffectOutcome
	{
		public DodgeOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
		}

		public override string ToString()
		{
			// Interpolates each character's own ToString, not its id.
			return $"Dodge: {Target} dodged {Perpetrator}";
		}
	}
}
