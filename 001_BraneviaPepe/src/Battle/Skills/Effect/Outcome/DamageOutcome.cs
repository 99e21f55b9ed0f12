/*
 * Captures one damage hit for display and for health-change listeners. It keeps the damage dealt,
 * the target's health before the hit (passed in) and after it (read from the target when
 * constructed), and the attacker's and defender's stats. One constructor serves normal damage and
 * the other percent damage; the second sets a flag that switches ToString to a shorter format.
 * Both constructors read live stats, so the object must be built after the damage has been applied
 * to the target.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class DamageOutcome : BaseEffectOutcome, IHealthChangeOutcome
	{
		public int Delta { get; private set; }

		public float DeltaPercent { get; private set; }

		public bool IsCriticalHit { get; private set; }

		public int PreviousHealth { get; private set; }

		public int CurrentHealth { get; private set; }

		public float PreviousHealthPercent { get; private set; }

		public float CurrentHealthPercent { get; private set; }

		public float AttackerBaseAttack { get; private set; }

		public float AttackerCurrentAttack { get; private set; }

		public float DefenderCurrentDefense { get; private set; }

		public float SkillPower { get; private set; }

		public float VariantAttackPower { get; private set; }

		/// <summary>
		/// Set only by the percent-damage constructor and false otherwise; it selects which of the
		/// two ToString formats is used.
		/// </summary>
		private readonly bool _isPercentDamage;

		public DamageOutcome(int damageDealt, bool isCriticalHit, int previousHealth, float previousHealthPercent,
				float variantAttackPower, DamageEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			Delta = damageDealt;
			IsCriticalHit = isCriticalHit;

			PreviousHealth = previousHealth;
			CurrentHealth = target.Stats.Health.CurrentValue;

			PreviousHealthPercent = previousHealthPercent;
			CurrentHealthPercent = target.Stats.Health.CurrentPercent;
			// This is the drop in the health fraction: 0.80 before and 0.55 after gives 0.25.
			DeltaPercent = PreviousHealthPercent - CurrentHealthPercent;

		    AttackerBaseAttack = perpetrator.Stats.Attack.BaseValue;
			AttackerCurrentAttack = perpetrator.Stats.Attack.CurrentValue;
			DefenderCurrentDefense = target.Stats.Defense.CurrentValue;

			VariantAttackPower = variantAttackPower;
			// A null effect records a skill power of 0 and does not throw here.
			SkillPower = (effect == null) ? 0 : effect.Power;
		}

		public DamageOutcome(int damage, int previousHealth, float previousHealthPercent, float variantPercent,
				DamagePercentEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			_isPercentDamage = true;

			Delta = damage;
			// Percent damage is never reported as a critical hit.
			IsCriticalHit = false;

			PreviousHealth = previousHealth;
			CurrentHealth = target.Stats.Health.CurrentValue;

            PreviousHealthPercent = previousHealthPercent;
			CurrentHealthPercent = target.Stats.Health.CurrentPercent;

			AttackerBaseAttack = perpetrator.Stats.Attack.BaseValue;
			AttackerCurrentAttack = perpetrator.Stats.Attack.CurrentValue;
			DefenderCurrentDefense = target.Stats.Defense.CurrentValue;

			VariantAttackPower = variantPercent;
			SkillPower = (effect == null) ? 0 : effect.Power;
		}

		public override string ToString()
		{
			// SkillPower uses a percent format, so 1.5 prints as 150%. The variance-adjusted
			// attack is rounded to two decimals, so 123.456 prints as 123.46.
			return _isPercentDamage
				? string.Format("Percent Damage: ({0}) -> ({1}); Total Damage: {2}; Effect: {3}", Perpetrator.UniqueId,
					Target.UniqueId, Delta, OriginatingEffect)
				: string.Format(
					"Damage: ({0}) -> ({1}); Attack (Base) {2} (Current) {3}; SkillPower {4:#.##%}; Attack with Variance {5:#.##}; Defense {6}; Total Damage {7}{8}",
					Perpetrator.UniqueId, Target.UniqueId, AttackerBaseAttack, AttackerCurrentAttack,
					SkillPower, VariantAttackPower, DefenderCurrentDefense, Delta, (IsCriticalHit) ? " (CRIT)" : string.Empty);
		}
	}
}
