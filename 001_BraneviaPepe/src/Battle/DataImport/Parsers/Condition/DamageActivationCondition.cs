/*
 * Builds conditions that are checked at the OnDamageActivation moment, based on either a tag on X
 * or X's current health compared with a threshold. Every method adds the target-type constraint to
 * X first, adds one X constraint, pins the moment to OnDamageActivation, and then builds with the
 * same target type. Both threshold methods parse the number from text before the builder is
 * created.
 */
using System.Globalization;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Parameter;
using Branevia.Pepe.Battle.Skills.Parameter.Model;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class DamageActivationCondition
	{
		public static ICondition XHasTagYOnDamageActivation(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
			.AddXConstraint(targetType)                                       // Xの条件をつける
			.AddXConstraint(new HasTagConstraint(tag))             // Xに指定のタグがつくかどうか
			.AddMomentConstraint(EActivationMoment.OnDamageActivation)     // 指定の瞬間に発動
			.Build(targetType);
		}

		/// <summary>
		/// Identical to XHasTagYOnDamageActivation except that the tag test is negated through
		/// DoesNotHaveTagConstraint.
		/// </summary>
		public static ICondition XNotHasTagYOnDamageActivation(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))             // Xに指定のタグがつくかどうか
				.AddMomentConstraint(EActivationMoment.OnDamageActivation)     // 指定の瞬間に発動
				.Build(targetType);
		}
		
		/// <summary>
		/// Compares current health to the threshold with GreaterOrEqual, so equality counts as
		/// above. With a threshold of "50" and current health of 50, both this condition and
		/// XHpIsBelowYOnDamageActivation are satisfied.
		/// </summary>
		public static ICondition XHpIsAboveYOnDamageActivation(ETargetType targetType, string thresholdString)
		{
			// Invariant culture fixes the decimal separator as '.', whatever the machine locale.
			// NumberStyles.Any also accepts surrounding whitespace and exponents, so "1e2" gives
			// 100. Text that does not parse throws FormatException.
			var threshold = float.Parse(thresholdString, NumberStyles.Any, CultureInfo.InvariantCulture);

			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new ComparisonParameter(
					new StatParameter(ECharacterStat.CurrentHealth, false),
					EComparisonOperator.GreaterOrEqual,
					new ConstantFloatParameter(threshold)))
				.AddMomentConstraint(EActivationMoment.OnDamageActivation)
				.Build(targetType);
		}

		/// <summary>
		/// Mirror of the above-threshold check using LessOrEqual, so a health value equal to the
		/// threshold also passes here.
		/// </summary>
		public static ICondition XHpIsBelowYOnDamageActivation(ETargetType targetType, string thresholdString)
		{
			var threshold = float.Parse(thresholdString, NumberStyles.Any, CultureInfo.InvariantCulture);

			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new ComparisonParameter(
					new StatParameter(ECharacterStat.CurrentHealth, false),
					EComparisonOperator.LessOrEqual,
					new ConstantFloatParameter(threshold)))
				.AddMomentConstraint(EActivationMoment.OnDamageActivation)
				.Build(targetType);
		}
	}
}
