/*
 * Builds knock-out conditions from a target type and a tag string, choosing whether X or Z must
 * score the knock-out and which side the tag test applies to. Every method adds the target-type
 * constraint to X first, then one tag constraint and one KnocksOutConstraint, and builds with the
 * same target type. None of them adds a moment constraint.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class DefeatCondition
	{
		/// <summary>
		/// The knock-out requirement is on X and the tag test is on Z, so the tag is checked on the
		/// other party.
		/// </summary>
		public static ICondition XDefeatsZWithTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddZConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new KnocksOutConstraint())
				.Build(targetType);
		}

		public static ICondition XDefeatsZWithoutTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddZConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new KnocksOutConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// Both the tag test and the knock-out requirement sit on X, and no constraint is added to
		/// Z.
		/// </summary>
		public static ICondition XWithTagYDefeatsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new KnocksOutConstraint())
				.Build(targetType);
		}

		public static ICondition XWithoutTagYDefeatsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new KnocksOutConstraint())
				.Build(targetType);
		}
		
		/// <summary>
		/// Reverses the roles: X carries the tag test while Z must score the knock-out.
		/// </summary>
		public static ICondition ZDefeatsXWithTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddZConstraint(new KnocksOutConstraint())
				.Build(targetType);
		}
		
		public static ICondition ZDefeatsXWithoutTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddZConstraint(new KnocksOutConstraint())
				.Build(targetType);
		}
	}
}
