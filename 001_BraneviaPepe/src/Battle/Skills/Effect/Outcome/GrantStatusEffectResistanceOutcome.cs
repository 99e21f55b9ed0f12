/*
 * Records a resistance to a status effect type that was granted to a target, together with its
 * power.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class GrantStatusEffectResistanceOutcome : BaseEffectOutcome
	{
		public EStatusEffectType StatusEffectType { get; private set; }
		public float ResistPower { get; private set; }

		public GrantStatusEffectResistanceOutcome(EStatusEffectType statusEffectType, float resistPower,
				BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			StatusEffectType = statusEffectType;
			ResistPower = resistPower;
		}

		public override string ToString()
		{
			// Prints the characters through their own ToString rather than their ids. The power is
			// shown as a percent, so 0.5 prints as 50%.
			return string.Format("Grant Resistance: {0} -> {1} - ({2:#.##%}) {3}", Perpetrator, Target, ResistPower,
				StatusEffectType);
		}
	}
}
