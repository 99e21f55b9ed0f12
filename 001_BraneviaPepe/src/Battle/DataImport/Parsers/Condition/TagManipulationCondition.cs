/*
 * Builds tag-change conditions from a target type and a tag name, attaching one removal, loss or
 * gain constraint after the target-type constraint on X.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class TagManipulationCondition
	{
		public static ICondition XHasTagYRemoved(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddZConstraint(new RemovesTagConstraint(tag)) // Xから指定のタグが消える
				.Build(targetType);
		}

		public static ICondition XLosesTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new LosesTagConstraint(tag)) // Xから指定のタグが消える
				.Build(targetType);
		}

		/// <summary>
		/// Has the same shape as XLosesTagY but uses ReceivesTagConstraint instead of
		/// LosesTagConstraint; the tag name is passed through unchanged.
		/// </summary>
		public static ICondition XReceivesTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new ReceivesTagConstraint(tag))
				.Build(targetType);
		}
	}
}
