/*
 * A typed miss record. It passes the effect to the non-generic miss base and also keeps it as
 * TEffect, so ToString can name its runtime type; this requires a non-null effect.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class MissOutcome<TEffect> : MissOutcome where TEffect : BaseEffect
	{
		public MissOutcome(TEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
			OriginatingEffect = effect;
		}

		public TEffect OriginatingEffect { get; private set; }

		public override string ToString()
		{
			return string.Format("Miss: {0} ({1} -> {2})", OriginatingEffect.GetType().Name, Perpetrator, Target);
		}
	}
}
