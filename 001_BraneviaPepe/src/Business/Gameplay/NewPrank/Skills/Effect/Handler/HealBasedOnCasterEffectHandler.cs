using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler
{
	/// <summary>
	/// Provides heal mechanisms using the caster stats.
	/// </summary>
	public class HealBasedOnCasterEffectHandler : BaseEffectHandler<HealBasedOnCasterEffect>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="effect">The effect reference.</param>
		/// <param name="effectOwner">The effect owner.</param>
		/// <param name="prankModel">The Prank Model reference.</param>
		public HealBasedOnCasterEffectHandler(HealBasedOnCasterEffect effect, PrankCharacter effectOwner, PrankModel prankModel) : base(effect, effectOwner, prankModel)
		{
		}

		/// <summary>
		/// Creates a missed outcome.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <returns>The enumerable of performed outcomes.</returns>
		public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target)
		{
			// The current health is reported with a zero delta so a miss carries the same shape as
			// a real heal.
			int oldHealth = target.Stats.Health.CurrentValue;
			return new[] { new MissOutcome(new HealOutcome(_effect, _effectOwner, target, 0, oldHealth)) };
		}

		/// <summary>
		/// Applies the effect and creates a result outcome.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <returns>The enumerable of performed outcomes.</returns>
		public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target)
		{
			// Negative products are clamped to zero so a negative stat or power can never turn a
			// heal into damage. Example: stat 120 at power 0.25 gives 30; power -0.5 gives 0.
			float healBase = Mathf.Max(0, _effectOwner.GetStatValue(_effect.Stat) * _effect.Power);
			// Mathf.RoundToInt rounds halves to even, so 2.5 heals 2 and 3.5 heals 4.
			int healthDelta = Mathf.RoundToInt(healBase);
			target.Stats.Health.Heal(healthDelta);
			// Health is read back after healing because the reported value is what Heal left, not
			// old health plus delta.
			int healthAfter = target.Stats.Health.CurrentValue;

			return new[] {new HealOutcome(_effect, _effectOwner, target, healthDelta, healthAfter) };
		}

		/// <summary>
		/// Removes the effect and creates a removal outcome.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <returns>The enumerable of performed outcomes.</returns>
		public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target)
		{
			// Heals are instant; removing one is a gameplay error rather than a no-op.
			throw new PrankGameplayException("[HealBasedOnCasterEffectHandler::Remove] HealBasedOnCasterEffect cannot be removed!");
		}
	}
}
