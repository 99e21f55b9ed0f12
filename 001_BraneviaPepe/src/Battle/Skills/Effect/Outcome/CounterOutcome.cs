/*
 * Records that one character countered another. There is no originating effect, so null goes to
 * the base, and ToString prints only the two character ids.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class CounterOutcome : BaseEffectOutcome
	{
		public CounterOutcome(PrankCharacter perpetrator, PrankCharacter target)
				: base(null, perpetrator, target)
	    {
		    
	    }

		public override string ToString()
		{
			return string.Format("Counter: {0} -> Target: {1}", Perpetrator.UniqueId, Target.UniqueId);
		}
	}
}
