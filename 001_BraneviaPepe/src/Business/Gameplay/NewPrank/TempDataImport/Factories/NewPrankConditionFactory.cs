/*
 * Turns a condition phrase, a subject and a parameter string into an ICondition. It matches the
 * phrase against fixed cases and chains constraints on one shared static ConditionBuilder. Each
 * case puts the subject and its tag or stat checks on the X side, adds optional checks on the Z
 * side and sometimes an activation moment, then builds for the subject type. Because the builder
 * is shared, every path clears it first.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Builder;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome;
using System;
using System.Globalization;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Factories {
	/// <summary>
	/// Factory for new conditions to be used on prank effects.
	/// 
	/// Adding a new condition:
	///   1) Add a new condition to the code, a method that returns an ICondition
	///      if needed.
	///   2) Add a case to the <see cref="CreateCondition(string,string,string)"/>
	///      method that describes what to do depending on the third field of the prank effect
	///      (the I column in the PRANK_EFFECTS table).
	/// </summary>
	public class NewPrankConditionFactory {
		private static readonly NewPrankEffectTargetTypeParser _targetTypeParser = new NewPrankEffectTargetTypeParser(ETargetType.AnyCharacter);
		/// <summary>
		/// One builder is shared by every method and property here, and each use clears it first;
		/// overlapping calls would mix their constraints.
		/// </summary>
		private static readonly ConditionBuilder _conditionBuilder = new ConditionBuilder();

		/// <summary>
		/// True only on the change that crosses the threshold: previous health &gt;= value and
		/// current health &lt; value. With 50, a drop from 60 to 40 passes, 50 to 49 passes, and 40
		/// to 30 does not.
		/// </summary>
		private static ILogicalParameter HealthFallsBelow(float percent) {
			IValueParameter previousHealthParam = new PreviousStatParameter(ECharacterStat.CurrentHealth, overwrite: true);
			IValueParameter percentHealthParam = new ConstantFloatParameter(percent);

			IValueParameter currentHealthParam = new StatParameter(ECharacterStat.CurrentHealth, overwrite: true);

			return previousHealthParam.GreaterOrEqual(percentHealthParam)
									  .And(currentHealthParam.LessThan(percentHealthParam));
		}

		/// <summary>
		/// Mirror of HealthFallsBelow: previous &lt;= value and current &gt; value. With 50, a rise
		/// from 40 to 60 passes, while 60 to 70 does not.
		/// </summary>
		private static ILogicalParameter HealthRisesAbove(float percent) {
			IValueParameter previousHealthParam = new PreviousStatParameter(ECharacterStat.CurrentHealth, overwrite: true);
			IValueParameter percentHealthParam = new ConstantFloatParameter(percent);

			IValueParameter currentHealthParam = new StatParameter(ECharacterStat.CurrentHealth, overwrite: true);

			return previousHealthParam.LessOrEqual(percentHealthParam)
									  .And(currentHealthParam.GreaterThan(percentHealthParam));
		}
		/// <summary>
		/// Every private comparison helper ends here, wrapping two value parameters and an operator
		/// in a ComparisonParameter.
		/// </summary>
		private static ILogicalParameter GenerateLogicalParameter(IValueParameter param1, EComparisonOperator comparisonOperator, IValueParameter param2) {
			return new ComparisonParameter(param1, comparisonOperator, param2);
		}

		private static ILogicalParameter LessOrEqual(IValueParameter param1, IValueParameter param2){
			return GenerateLogicalParameter(param1, EComparisonOperator.LessOrEqual, param2);
		}
		private static ILogicalParameter GreaterOrEqual(IValueParameter param1, IValueParameter param2){
			return GenerateLogicalParameter(param1, EComparisonOperator.GreaterOrEqual, param2);
		}

		/// <summary>
		/// Compares a stat with a constant. These overloads pass overwrite: false, unlike the
		/// health-crossing helpers above.
		/// </summary>
		private static ILogicalParameter LessOrEqual(ECharacterStat characterStat, float value) {
			return LessOrEqual(new StatParameter(characterStat, overwrite: false), new ConstantFloatParameter(value));
		}
		private static ILogicalParameter GreaterOrEqual(ECharacterStat characterStat, float value) {
			return GreaterOrEqual(new StatParameter(characterStat, overwrite: false), new ConstantFloatParameter(value));
		}



		/// <summary>
		/// Expression-bodied, so each read clears the shared builder and builds again; no
		/// constraints are added, and the build targets AnyCharacter.
		/// </summary>
		public static ICondition AlwaysTrueCondition => _conditionBuilder.Clear()
																		  .SetOverwriteConditionalTargets(false)
																		  .Build(ETargetType.AnyCharacter);

		/// <summary>
		/// Constant-false constraints on both X and Z, built for ETargetType.None.
		/// </summary>
		public static ICondition AlwaysFalseCondition => _conditionBuilder.Clear()
																		  .SetOverwriteConditionalTargets(false)
																		  .AddXConstraint(new ConstantLogicalParameter(false))
																		  .AddZConstraint(new ConstantLogicalParameter(false))
																		  .Build(ETargetType.None);

		/// <summary>
		/// Converts the subject text to an ETargetType, then defers to the overload below.
		/// </summary>
		public static ICondition CreateCondition(string condition, string conditionSubject, string conditionParameter) {
			ETargetType subjectType = _targetTypeParser.Parse(conditionSubject);
			return CreateCondition(condition, subjectType, conditionParameter);
		}


		/// <summary>
		/// Picks a case by the lowercased phrase; the subject type becomes an X constraint and is
		/// passed again to Build.
		/// </summary>
		public static ICondition CreateCondition(string condition, ETargetType subjectType, string conditionParameter) {
			// The parse result is ignored, so text that is not a number, such as a tag name,
			// leaves the value at 0; "0.5" gives 0.5.
			float.TryParse(conditionParameter, NumberStyles.Any, CultureInfo.InvariantCulture, out float floatingPointParameter);

			_conditionBuilder.Clear();

			// Matching ignores case but is otherwise exact, including spaces and apostrophes; a
			// null condition throws here.
			switch(condition.ToLowerInvariant()) {
				// Validation options.
				case "none":
					return AlwaysTrueCondition;

				case "never":
					return AlwaysFalseCondition;


				// For characters being at low health.
				case "x hp falls below y":
					// The parsed number is compared directly with the health stat as the
					// threshold.
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(HealthFallsBelow(floatingPointParameter))
											.Build(subjectType);

				// In the tag cases, conditionParameter is used unparsed as the tag name.
				case "x with tag y lands a critical hit":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddXConstraint(new DealsDamageConstraint(wasCritical: true))
											.Build(subjectType);

				// Besides the knock-out check on X, the Z side is limited to AnyEnemy.
				case "x with tag y defeats an opponent character":
					// X in this case is the side, and the character that should execute the
					// condition is given as third field in the Prank Effect.
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddXConstraint(new KnocksOutConstraint())
											.AddZConstraint(ETargetType.AnyEnemy)
											.Build(subjectType);

				// The moment constraint fixes when the condition is checked, here at battle start.
				case "x has tag y at match start":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddMomentConstraint(EActivationMoment.BattleStart)
											.Build(subjectType);


				case "x with tag y dodges":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddXConstraint(new DodgesConstraint())
											.Build(subjectType);


				// Same as the critical-hit case above, except that the critical
				// DealsDamageConstraint sits on Z instead of X.
				case "x with tag y takes a critical hit":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddZConstraint(new DealsDamageConstraint(wasCritical: true))
											.Build(subjectType);

				case "x has tag y on active skill execution":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddMomentConstraint(EActivationMoment.ActiveSkillExecution)
											.Build(subjectType);

				case "x has tag y on damage activation":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddMomentConstraint(EActivationMoment.OnDamageActivation)
											.Build(subjectType);

				// There is no HasTag check: the tag text goes straight into ReceivesTagConstraint,
				// as it does with LosesTagConstraint further down.
				case "x receives tag y":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new ReceivesTagConstraint(conditionParameter))
											.Build(subjectType);

				// Non-critical DealsDamage on X; the "is hit" cases move this constraint to Z.
				case "x with tag y lands an attack":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddXConstraint(new DealsDamageConstraint(wasCritical: false))
											.Build(subjectType);

				// Adds TurnOwner as a second X constraint and requires TurnStart; the turn-end
				// case differs only in using TurnEnd.
				case "at the start of x with tag y's turn":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(ETargetType.TurnOwner)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddMomentConstraint(EActivationMoment.TurnStart)
											.Build(subjectType);
				
				// Both the tag and the damage constraint are on Z; X carries only the subject
				// type.
				case "x is hit by someone with tag y":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddZConstraint(new HasTagParameter(conditionParameter))
											.AddZConstraint(new DealsDamageConstraint(wasCritical: false))
											.Build(subjectType);

				case "x with tag y is healed":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddZConstraint(new HealsConstraint(overTime: true))
											.Build(subjectType);

				case "x with tag y's attack misses":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddXConstraint(new MissesConstraint())
											.Build(subjectType);

				// Uses the crossing helper, so it passes only when health moves from at or below
				// the value to above it.
				case "x hp rises above y":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(HealthRisesAbove(floatingPointParameter))
											.Build(subjectType);

				case "at the end of x with tag y's turn":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(ETargetType.TurnOwner)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddMomentConstraint(EActivationMoment.TurnEnd)
											.Build(subjectType);

				// Reverse of "x is hit by someone with tag y": the damage check is on X and the
				// tag check on Z.
				case "x lands an attack on character with tag y":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new DealsDamageConstraint(wasCritical: false))
											.AddZConstraint(new HasTagParameter(conditionParameter))
											.Build(subjectType);

				// The knock-out check is on Z, whereas the "defeats" case puts it on X.
				case "x with tag y is defeated":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddZConstraint(new KnocksOutConstraint())
											.Build(subjectType);

				case "x loses tag y":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new LosesTagConstraint(conditionParameter))
											.Build(subjectType);

				// Same constraints as "lands an attack", except that the damage check is on Z.
				case "x with tag y is hit":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(new HasTagParameter(conditionParameter))
											.AddZConstraint(new DealsDamageConstraint(wasCritical: false))
											.Build(subjectType);

				// Damage activation options.
				case "x hp is above y on damage activation":
					// Both comparisons are inclusive, so health exactly equal to the value passes
					// this case and the "below" case; only the current value is checked.
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(GreaterOrEqual(ECharacterStat.CurrentHealth, floatingPointParameter))
											.AddMomentConstraint(EActivationMoment.OnDamageActivation)
											.Build(subjectType);

				case "x hp is below y on damage activation":
					return _conditionBuilder.AddXConstraint(subjectType)
											.AddXConstraint(LessOrEqual(ECharacterStat.CurrentHealth, floatingPointParameter))
											.AddMomentConstraint(EActivationMoment.OnDamageActivation)
											.Build(subjectType);



				// Unrecognised condition types.
				default:
					// A phrase without its own case fails here; each new phrase needs a case.
					throw new ArgumentException("[NewPrankConditionFactory::CreateCondition] Invalid condition: " + condition);
			}
		}
	}
}
