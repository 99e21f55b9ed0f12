using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	/// <summary>
	/// <see cref="ChangeHealthStatOutcome"/> is a specialized derived class from <see cref="ChangeStatOutcome"/>.
	/// It exists to differentiate between HP and other kinds of stat changes which would be useful, for example,
	/// for triggering other effects which are health or hp specific. It is marked as <see cref="IHealthChangeOutcome"/>
	/// to show that it is interested in health specific events as well.
	/// </summary>
	public class ChangeHealthStatOutcome : ChangeStatOutcome, IHealthChangeOutcome
	{
		/// <summary>
		/// Health snapshots beside the stat change so health-specific listeners can read them
		/// through IHealthChangeOutcome.
		/// </summary>
		public int PreviousHealth { get; private set; }
		public int CurrentHealth { get; private set; }

		public float PreviousHealthPercent { get; private set; }
		public float CurrentHealthPercent { get; private set; }

		public ChangeHealthStatOutcome(int previousHealth, float previousHealthPercent, ChangeStatEffect effect,
			PrankCharacter perpetrator, PrankCharacter target, float initialValue, float currentValue) : base(effect,
			perpetrator, target, initialValue, currentValue)
		{
			PreviousHealth = previousHealth;
			// Current values are read from the target at construction, so create this only after
			// the change is applied to Health.
			CurrentHealth = target.Stats.Health.CurrentValue;

			PreviousHealthPercent = previousHealthPercent;
			CurrentHealthPercent = target.Stats.Health.CurrentPercent;
		}
	}
}
