/*
 * Builds attack-outcome conditions from a target type and a tag string, pairing one outcome
 * (damage, critical damage, miss, dodge or counterattack) with the tag being present or absent.
 * Every method starts a new ConditionBuilder, adds the target-type constraint to the X side first,
 * then attaches one tag constraint and one outcome constraint to the X or Z side, and finishes
 * with Build using the same target type. The class holds no state, and each call works on its own
 * builder, so the methods can be called in any order. The tag string is passed to the tag
 * constraint unchanged.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class AttackOutcomeCondition
	{
		/// <summary>
		/// The damage requirement goes on X, but the tag test goes on Z, so the tag is checked on
		/// the other party rather than on X itself.
		/// </summary>
		public static ICondition XHitsZWithTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new DealsDamageConstraint())
				.AddZConstraint(new HasTagConstraint(tag))                   // Zにタグがつくかどうか
				.Build(targetType);
		}

		/// <summary>
		/// Same shape as XHitsZWithTagY, but uses DoesNotHaveTagConstraint on Z, so only the tag
		/// test is inverted and the damage requirement on X is unchanged.
		/// </summary>
		public static ICondition XHitsZWithoutTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new DealsDamageConstraint())
				.AddZConstraint(new DoesNotHaveTagConstraint(tag))                   // Zにタグがつくかどうか
				.Build(targetType);
		}

		/// <summary>
		/// Both the tag test and the damage requirement sit on X, and no constraint is added to Z,
		/// so Z is not restricted beyond whatever Build applies.
		/// </summary>
		public static ICondition XWithTagYHitsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new DealsDamageConstraint())
				.Build(targetType);
		}

		public static ICondition XWithoutTagYHitsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new DealsDamageConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// Uses the XWithTagYHitsZ shape but with DealsCriticalDamageConstraint, so a plain
		/// damaging hit does not satisfy it.
		/// </summary>
		public static ICondition XWithTagYCritsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new DealsCriticalDamageConstraint())
				.Build(targetType);
		}

		public static ICondition XWithoutTagYCritsZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new DealsCriticalDamageConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// This method and the dodge and counter variants below keep the X-only shape of
		/// XWithTagYHitsZ and differ only in the outcome constraint: MissesConstraint here, then
		/// DodgesConstraint, then CounterattacksConstraint.
		/// </summary>
		public static ICondition XWithTagYMissesZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new MissesConstraint())
				.Build(targetType);
		}

		public static ICondition XWithoutTagYMissesZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new MissesConstraint())
				.Build(targetType);
		}

		public static ICondition XWithTagYDodgesZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new DodgesConstraint())
				.Build(targetType);
		}

		public static ICondition XWithoutTagYDodgesZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new DodgesConstraint())
				.Build(targetType);
		}

		public static ICondition XWithTagYCountersZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddXConstraint(new CounterattacksConstraint())
				.Build(targetType);
		}

		public static ICondition XWithoutTagYCountersZ(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddXConstraint(new CounterattacksConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// Reverses the roles of XHitsZWithTagY: the tag is tested on X and the damage requirement
		/// moves to Z.
		/// </summary>
		public static ICondition ZHitsXWithTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new HasTagConstraint(tag))
				.AddZConstraint(new DealsDamageConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// Negated form of ZHitsXWithTagY; X must lack the tag while Z still carries the damage
		/// requirement.
		/// </summary>
		public static ICondition ZHitsXWithoutTagY(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)                                       // Xの条件をつける
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddZConstraint(new DealsDamageConstraint())
				.Build(targetType);
		}

		public static ICondition ZWithTagYCritsX(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new HasTagConstraint(tag))
				.AddZConstraint(new DealsCriticalDamageConstraint())
				.Build(targetType);
		}

		public static ICondition ZWithoutTagYCritsX(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(new DoesNotHaveTagConstraint(tag))
				.AddZConstraint(new DealsCriticalDamageConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// Here the tag test and the damage requirement both go on Z, and X is constrained only by
		/// the target type.
		/// </summary>
		public static ICondition ZWithTagYHitsX(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddZConstraint(new HasTagConstraint(tag))
				.AddZConstraint(new DealsDamageConstraint())
				.Build(targetType);
		}

		/// <summary>
		/// Negated form of ZWithTagYHitsX; Z must lack the tag and must also deal damage.
		/// </summary>
		public static ICondition ZWithoutTagYHitsX(ETargetType targetType, string tag)
		{
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddZConstraint(new DoesNotHaveTagConstraint(tag))
				.AddZConstraint(new DealsDamageConstraint())
				.Build(targetType);
		}
	}
}
