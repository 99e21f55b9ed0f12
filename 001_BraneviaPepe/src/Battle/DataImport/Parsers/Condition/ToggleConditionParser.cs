/*
 * Turns toggle-style condition rows from imported skill data into ICondition objects. Each method
 * chains constraints on a fresh ConditionBuilder and ends with Build(targetType). Every method
 * first adds a constraint for the given target type. It then adds the rules the target must meet:
 * a current-health comparison against a parsed threshold, or the presence or absence of a tag. The
 * class is static and keeps no state between calls.
 */
using System.Globalization;

using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Parameter;
using Branevia.Pepe.Battle.Skills.Parameter.Model;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class ToggleConditionParser
	{
		/// <summary>
		/// The threshold is parsed with NumberStyles.Any under the invariant culture, so "1,000"
		/// reads as 1000 and "0.5" as one half. Text that cannot be read makes float.Parse throw.
		/// </summary>
		public static ICondition WhileXHpIsAboveY(ETargetType targetType, string thresholdString)
		{
			float thresholdFloat = float.Parse(thresholdString, NumberStyles.Any, CultureInfo.InvariantCulture);

			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new ComparisonParameter(
						new StatParameter(ECharacterStat.CurrentHealth, false),
						EComparisonOperator.GreaterOrEqual,
						new ConstantFloatParameter(thresholdFloat)
					))
				.Build(targetType);
		}

		public static ICondition WhileXHpIsBelowY(ETargetType targetType, string thresholdString)
		{
			float thresholdFloat = float.Parse(thresholdString, NumberStyles.Any, CultureInfo.InvariantCulture);

			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new ComparisonParameter(
						new StatParameter(ECharacterStat.CurrentHealth, false),
						EComparisonOperator.LessOrEqual,
						new ConstantFloatParameter(thresholdFloat)
					))
				.Build(targetType);
		}
		
		/// <summary>
		/// Unlike WhileXHasTagY, no "is_dead" exclusion is added, so a target tagged "is_dead" that
		/// also carries the tag still passes.
		/// </summary>
		public static ICondition WhileXIsAliveOrDeadAndHasTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.Build(targetType);
		}
		
		public static ICondition WhileXIsAliveOrDeadAndNotHasTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.Build(targetType);
		}

		/// <summary>
		/// The extra DoesNotHaveTagConstraint on "is_dead" keeps this condition false for targets
		/// tagged "is_dead", even when they hold the requested tag; WhileXNotHasTagY adds the same
		/// exclusion.
		/// </summary>
		public static ICondition WhileXHasTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new DoesNotHaveTagConstraint("is_dead"))
				.Build(targetType);
		}

		public static ICondition WhileXNotHasTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new DoesNotHaveTagConstraint("is_dead"))
				.Build(targetType);
		}
	}
}
