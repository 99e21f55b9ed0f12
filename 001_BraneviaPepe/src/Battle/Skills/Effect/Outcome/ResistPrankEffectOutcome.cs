/*
 * Records that a target resisted a kind of prank effect from the perpetrator.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class ResistPrankEffectOutcome : BaseEffectOutcome
	{
		public EPrankEffectResist ResistedPrankEffect { get; private set; }

		public ResistPrankEffectOutcome(EPrankEffectResist resistedPrankEffect, BaseEffect effect,
				PrankCharacter perpetrator, PrankCharacter target) : base(effect, perpetrator, target)
		{
			ResistedPrankEffect = resistedPrankEffect;
		}

		public override string ToString()
		{
			// The target is named first here, and both characters are printed through their own
			// ToString.
			return string.Format("Resist: {0} resisted {1}'s {2}", Target, Perpetrator, ResistedPrankEffect);
		}
	}
}
