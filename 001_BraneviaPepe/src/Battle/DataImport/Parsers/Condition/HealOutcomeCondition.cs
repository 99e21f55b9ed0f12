/*
 * Builds heal conditions that combine a tag test on X with HealsConstraint(true) on the Z side.
 * Every method adds the target-type constraint to X first, then one tag constraint on X and the
 * heal constraint on Z, and builds with the same target type. None of them adds a moment
 * constraint.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class HealOutcomeCondition
	{
		/// <summary>
		/// The tag test goes on X, while the heal requirement is attached through AddZConstraint
		/// rather than to X.
		/// </summary>
		public static ICondition XWithTagYHealsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
			.AddXConstraint(targetType)
			.AddXConstraint(new HasTagConstraint(tag)) // Xに指定のタグがつくかどうか
			.AddZConstraint(new HealsConstraint(true))
			.Build(targetType);
		}

		/// <summary>
		/// Same as XWithTagYHealsZ, but X must lack the tag.
		/// </summary>
		public static ICondition XWithoutTagYHealsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag)) // Xに指定のタグがついているか
				.AddZConstraint(new HealsConstraint(true))
				.Build(targetType);
		}
		
		public static ICondition ZHealsXWithTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag)) // Xに指定のタグがつくかどうか
				.AddZConstraint(new HealsConstraint(true))
				.Build(targetType);
		}
		
		public static ICondition ZHealsXWithoutTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag)) // Xに指定のタグがついているか
				.AddZConstraint(new HealsConstraint(true))
				.Build(targetType);
		}
	}
}
