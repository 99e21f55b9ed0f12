/*
 * Builds ICondition objects for skills that fire at a fixed moment of the battle flow. Each method
 * starts a ConditionBuilder and adds a constraint for the given target type, a tag presence or
 * absence check, and a single activation moment. That moment is turn end, turn start, battle start
 * or active skill execution; the method then calls Build(targetType). The turn-start and turn-end
 * methods also add a TurnOwner target constraint alongside the given target type. The battle-start
 * and skill-execution methods leave that constraint out. The class holds no state, so the methods
 * can be called in any order.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class TurnMomentCondition
	{
		# region Turn Moment Conditions
		/// <summary>
		/// Constraints go in this order: target type, TurnOwner, the tag test, then the moment.
		/// AtTheEndOfXWithTagYTurn and the two start-of-turn methods keep the same order and differ
		/// only in the tag test and the EActivationMoment value.
		/// </summary>
		public static ICondition AtTheEndOfXWithoutTagYTurn(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(ETargetType.TurnOwner)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.TurnEnd)
				.Build(targetType);
		}

		public static ICondition AtTheEndOfXWithTagYTurn(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(ETargetType.TurnOwner)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.TurnEnd)
				.Build(targetType);
		}

		public static ICondition AtTheStartOfXWithoutTagYTurn(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(ETargetType.TurnOwner)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.TurnStart)
				.Build(targetType);
		}

		public static ICondition AtTheStartOfXWithTagYTurn(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(ETargetType.TurnOwner)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.TurnStart)
				.Build(targetType);
		}

		/// <summary>
		/// Here and in the three methods below no TurnOwner constraint is added; the condition
		/// rests on the target type, the tag test and the moment alone.
		/// </summary>
		public static ICondition XHasTagYAtMatchStart(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.BattleStart)
				.Build(targetType);
		}
		
		/// <summary>
		/// Same shape as XHasTagYAtMatchStart, with the ActiveSkillExecution moment in place of
		/// BattleStart.
		/// </summary>
		public static ICondition XHasTagYOnActiveSkillExecution(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.ActiveSkillExecution)
				.Build(targetType);
		}

		/// <summary>
		/// Mirror of XHasTagYAtMatchStart using DoesNotHaveTagConstraint, so it holds when the
		/// target lacks the tag at battle start.
		/// </summary>
		public static ICondition XNotHasTagYAtMatchStart(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.BattleStart)
				.Build(targetType);
		}
		
		public static ICondition XNotHasTagYOnActiveSkillExecution(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddMomentConstraint(EActivationMoment.ActiveSkillExecution)
				.Build(targetType);
		}
		# endregion
	}
}
