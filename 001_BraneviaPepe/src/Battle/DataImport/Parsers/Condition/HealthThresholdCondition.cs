/*
 * Builds conditions on X's health crossing a threshold, parsing the threshold from text and
 * attaching a single falls-below or rises-above constraint to X. No moment constraint is added.
 */
using System.Globalization;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class HealthThresholdCondition
	{
		public static ICondition XHpFallsBelowY(ETargetType targetType, string thresholdString)
		{
			// Parsed with the invariant culture and NumberStyles.Any, so "0.25" reads the same on
			// every locale. Null or non-numeric text throws before any builder is created.
			var threshold = float.Parse(thresholdString, NumberStyles.Any, CultureInfo.InvariantCulture);
			
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HealthFallsBelowConstraint(threshold))
				.Build(targetType);
		}

		public static ICondition XHpRisesAboveY(ETargetType targetType, string thresholdString)
		{
			var threshold = float.Parse(thresholdString, NumberStyles.Any, CultureInfo.InvariantCulture);
			
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HealthRisesAboveConstraint(threshold))
				.Build(targetType);
		}
	}
}
