/*
 * Records a heal on a target for display and for health-change listeners. It keeps the amount
 * healed, the health before as passed in, and the health after as read from the target when the
 * object is built. The object therefore has to be created once the heal has been applied.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class HealOutcome : BaseEffectOutcome, IHealthChangeOutcome
	{
		public int PreviousHealth { get; private set; }
		public int CurrentHealth { get; private set; }

		public float PreviousHealthPercent { get; private set; }
		public float CurrentHealthPercent { get; private set; }

		public int HealAmount { get; private set; }

		public HealOutcome(int healAmount, int previousHealth, float previousHealthPercent,
				BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			PreviousHealth = previousHealth;
			CurrentHealth = target.Stats.Health.CurrentValue;

			PreviousHealthPercent = previousHealthPercent;
			CurrentHealthPercent = target.Stats.Health.CurrentPercent;

			HealAmount = healAmount;
		}

		public override string ToString()
		{
			return string.Format("Heal: {0} - Amount: {1}", Target.UniqueId, HealAmount);
		}
	}
}
