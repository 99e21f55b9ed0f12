/*
 * Records that a target resisted a status effect type from the perpetrator. ToString names the
 * target first and prints both characters through their own ToString rather than their ids.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class ResistStatusEffectOutcome : BaseEffectOutcome
	{
		public EStatusEffectType ResistedStatusEffect { get; private set; }

		public ResistStatusEffectOutcome(EStatusEffectType resistedStatusEffect, BaseEffect effect,
				PrankCharacter perpetrator, PrankCharacter target) : base(effect, perpetrator, target)
		{
			ResistedStatusEffect = resistedStatusEffect;
		}

		public override string ToString()
		{
			return string.Format("Resist: {0} resisted {1}'s {2}", Target, Perpetrator, ResistedStatusEffect);
		}
	}
}
