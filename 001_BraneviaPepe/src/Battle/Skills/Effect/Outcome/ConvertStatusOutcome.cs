/*
 * Records that one character converted a status from another, keeping effect, perpetrator and
 * target through the base constructor.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class ConvertStatusOutcome : BaseEffectOutcome
	{
		public ConvertStatusOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
		}

		public override string ToString()
		{
			// Shows unique ids, not whole characters.
			return $"Convert: ({Perpetrator.UniqueId}) converted status from ({Target.UniqueId})";
		}
	}
}
