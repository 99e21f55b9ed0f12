/*
 * Records one tick of damage over time on a target. The target's health before the tick is passed
 * in, and its health after is read from the target at construction, so the object should be built
 * after the damage lands.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class DamageOverTimeOutcome : BaseEffectOutcome, IHealthChangeOutcome
	{
		public int PreviousHealth { get; private set; }

		public int CurrentHealth { get; private set; }

		public float PreviousHealthPercent { get; private set; }

		public float CurrentHealthPercent { get; private set; }

		/// <summary>
		/// Unlike the other values, this one has a public setter, so the damage can be changed
		/// after construction.
		/// </summary>
		public int Damage { get; set; }

		public DamageOverTimeOutcome(int previousHealth, float previousHealthPercent, BaseEffect effect,
				PrankCharacter perpetrator, PrankCharacter target, int damage)
				: base(effect, perpetrator, target)
		{
			PreviousHealth = previousHealth;
			CurrentHealth = target.Stats.Health.CurrentValue;

			PreviousHealthPercent = previousHealthPercent;
			CurrentHealthPercent = target.Stats.Health.CurrentPercent;

			Damage = damage;
		}

		public override string ToString()
		{
			return string.Format("Damage Over Time {0}; Damage {1}", Target.UniqueId, Damage);
		}
	}
}
