using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	/// <summary>
	/// Record of one stat change, with the stat's value before and after.
	/// </summary>
	public class ChangeStatOutcome : BaseEffectOutcome
	{
		/// <summary>
		/// The character stat that was changed.
		/// </summary>
		public ECharacterStat Stat { get; private set; }

		/// <summary>
		/// The amount of points or percentage the stat was changed by.
		/// </summary>
		public float Amount { get; private set; }

		/// <summary>
		/// The method by which the amount was applied.
		/// </summary>
		public EChangeStatMethod Method { get; private set; }

		/// <summary>
		/// The initial value of the stat before the change.
		/// </summary>
		public float InitialValue { get; private set; }

		/// <summary>
		/// The current value of the stat after the change.
		/// </summary>
		public float CurrentValue { get; private set; }

		public ChangeStatOutcome(ChangeStatEffect effect, PrankCharacter perpetrator,
			PrankCharacter target, float initialValue, float currentValue)
			: base(effect, perpetrator, target)
		{
			Stat = effect.Stat;
			Method = effect.Method;
			InitialValue = initialValue;
			CurrentValue = currentValue;

			// Amount keeps its sign only when the value did not fall and the effect amount is
			// non-negative; otherwise it is negated. Example: effect 0.2, value 100 -> 80 gives
			// -0.2; effect -0.2, value 100 -> 80 gives 0.2.
			Amount = currentValue >= initialValue && effect.Amount >= 0
				? effect.Amount
				: -effect.Amount;
		}

		public override string ToString()
		{
			string description;
			switch (Method)
			{
				case EChangeStatMethod.Flat:
					description =
						"Change stat: {0} - Stat: {1} - Amount: {2} ({3} -> {4}) (note that stat multipliers may be in effect)";
					break;

				// Multiplier methods print Amount as a percent, so 0.25 shows as "25%".
				case EChangeStatMethod.BaseMultiplier:
					description =
						"Change base stat value: {0} - Stat: {1} - Amount: {2:##.##%} ({3} -> {4}) (note that stat multipliers may be in effect)";
					break;

				case EChangeStatMethod.TotalMultiplier:
					description =
						"Change stat: {0} - Stat: {1} - Amount: {2:##.##%} ({3} -> {4}) (note that stat multipliers may be in effect)";
					break;

				default:
					description =
						"Change stat: {0} - Stat: {1} - Amount: {2} ({3} -> {4}) (note that stat multipliers may be in effect)";
					break;
			}

			return string.Format(description, Target.UniqueId, Stat, Amount, InitialValue, CurrentValue);
		}
	}
}
