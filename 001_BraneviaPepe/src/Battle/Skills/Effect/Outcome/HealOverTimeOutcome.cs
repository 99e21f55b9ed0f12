/*
 * Records one tick of healing over time: the heal power and the amount it produced. The target's
 * health before the tick is passed in, and its health after is read from the target at
 * construction, so the heal must already be applied.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class HealOverTimeOutcome : BaseEffectOutcome, IHealthChangeOutcome
	{
		public int PreviousHealth { get; private set; }
		public int CurrentHealth { get; private set; }

		public float PreviousHealthPercent { get; private set; }
		public float CurrentHealthPercent { get; private set; }

		public float HealPower { get; private set; }
		public int HealAmount { get; private set; }

		public HealOverTimeOutcome(int previousHealth, float previousHealthPercent, BaseEffect effect,
				Battle.Model.PrankCharacter perpetrator, Battle.Model.PrankCharacter target, float healPower, int healAmount)
				: base(effect, perpetrator, target)
		{
			PreviousHealth = previousHealth;
			CurrentHealth = target.Stats.Health.CurrentValue;

			PreviousHealthPercent = previousHealthPercent;
			CurrentHealthPercent = target.Stats.Health.CurrentPercent;

			HealPower = healPower;
			HealAmount = healAmount;
		}

		public override string ToString()
		{
			// The power prints as a percent, so 0.1 shows as 10%.
			return string.Format("Heal Over Time ({0} -> {0}): Power {1:#.##%}; Amount {2}", Target.UniqueId,
					HealPower, HealAmount);
		}
	}
}
