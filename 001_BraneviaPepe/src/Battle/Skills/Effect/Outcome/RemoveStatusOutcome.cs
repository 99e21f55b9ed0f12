/*
 * Records that a status effect was removed from a target.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class RemoveStatusOutcome : BaseEffectOutcome
	{
		public EStatusEffectType StatusEffectType { get; private set; }

		public RemoveStatusOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			// The effect must be a StatusEffectUnit. Any other type throws InvalidCastException,
			// and a null effect throws when its type is read.
			StatusEffectType = ((StatusEffectUnit)effect).StatusEffectType;
		}

		public override string ToString()
		{
			return string.Format("Removed: {0} ({1}) -> ({2})", StatusEffectType, Perpetrator.UniqueId, Target.UniqueId);
		}
	}
}
