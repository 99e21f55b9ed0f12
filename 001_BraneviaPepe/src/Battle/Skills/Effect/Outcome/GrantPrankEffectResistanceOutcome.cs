/*
 * Records a resistance to a kind of prank effect that was granted to a target, together with its
 * strength.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class GrantPrankEffectResistanceOutcome : BaseEffectOutcome
	{
		public EPrankEffectResist PrankEffectResist { get; private set; }
		public float ResistPower { get; private set; }

		public GrantPrankEffectResistanceOutcome(EPrankEffectResist prankEffectResist, float resistPower,
				BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			PrankEffectResist = prankEffectResist;
			ResistPower = resistPower;
		}

		public override string ToString()
		{
			// Prints the characters through their own ToString rather than their ids. The power is
			// shown as a percent, so 0.35 prints as 35%.
			return string.Format("Grant Resistance: {0} -> {1} - ({2:#.##%}) {3}", Perpetrator, Target, ResistPower,
				PrankEffectResist);
		}
	}
}
