/*
 * Turns condition text from imported data into ICondition objects. A static table keyed by
 * condition phrase maps each phrase to a parser delegate, which receives the subject's target type
 * and the raw parameter text. The string-subject overload first converts the subject text into an
 * ETargetType and then calls the typed overload. That overload short-circuits an empty condition
 * or "none" to an always-true condition, looks the phrase up in the table, and throws for anything
 * it cannot find.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.DataImport.Parsers;
using Branevia.Pepe.Battle.DataImport.Parsers.Condition;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;

namespace Branevia.Pepe.Battle.DataImport.Factories
{
    public class NewPrankConditionFactory
    {
        /// <summary>
        /// The meaning of the parameter depends on the entry: it can be a tag name, a probability
        /// or a threshold, or it can be ignored, as in the constant entries.
        /// </summary>
        public delegate ICondition ConditionParser(ETargetType targetType, string parameter);

        /// <summary>
        /// A single parser instance, built with AnyCharacter, is shared by every call to the
        /// string-subject overload.
        /// </summary>
        private static readonly NewPrankEffectTargetTypeParser _targetTypeParser =
            new NewPrankEffectTargetTypeParser(ETargetType.AnyCharacter);
        /// <summary>
        /// Keys are compared ignoring case but otherwise must match exactly, including spaces and
        /// apostrophes. In the phrases, x is the condition subject and y is the parameter. The
        /// chance entry parses its parameter with the invariant culture, so "0.25" is read the same
        /// under every locale, while non-numeric text makes float.Parse throw.
        /// </summary>
        private static readonly Dictionary<string, ConditionParser> _map = new Dictionary<string, ConditionParser>(StringComparer.OrdinalIgnoreCase)
        {
            { "none", (_,__) => new ConstantCondition(true) },
            { "never", (_,__) => new ConstantCondition(false) },
            { "chance", (_,parameter) => new ChanceCondition(float.Parse(parameter, System.Globalization.CultureInfo.InvariantCulture)) },
            { "count tag", (targetType,tag) => new CountTagCondition(targetType, tag) },
            { "while x is alive or dead and has tag y", ToggleConditionParser.WhileXIsAliveOrDeadAndHasTagY },
            { "while x is alive or dead and does not have tag y", ToggleConditionParser.WhileXIsAliveOrDeadAndNotHasTagY },
            { "while x has tag y", ToggleConditionParser.WhileXHasTagY },
            { "while x does not have tag y", ToggleConditionParser.WhileXNotHasTagY },
            { "while x hp is above y", ToggleConditionParser.WhileXHpIsAboveY },
            { "while x hp is below y", ToggleConditionParser.WhileXHpIsBelowY },
            { "x hp rises above y", HealthThresholdCondition.XHpRisesAboveY },
            { "x hp falls below y", HealthThresholdCondition.XHpFallsBelowY },
            { "x with tag y is healed", HealOutcomeCondition.ZHealsXWithTagY },
            { "x without tag y is healed", HealOutcomeCondition.ZHealsXWithoutTagY },
            { "x lands an attack on character with tag y", AttackOutcomeCondition.XHitsZWithTagY },
            { "x lands an attack on character without tag y", AttackOutcomeCondition.XHitsZWithoutTagY },
            { "x with tag y lands an attack", AttackOutcomeCondition.XWithTagYHitsZ },
            { "x without tag y lands an attack", AttackOutcomeCondition.XWithoutTagYHitsZ },
            { "x with tag y is hit", AttackOutcomeCondition.ZHitsXWithTagY },
            { "x without tag y is hit", AttackOutcomeCondition.ZHitsXWithoutTagY },
            { "x is hit by someone with tag y", AttackOutcomeCondition.ZWithTagYHitsX },
            { "x is hit by someone without tag y", AttackOutcomeCondition.ZWithoutTagYHitsX },
            { "x with tag y dodges", AttackOutcomeCondition.XWithTagYDodgesZ },
            { "x without tag y dodges", AttackOutcomeCondition.XWithoutTagYDodgesZ },
            { "x with tag y's attack misses", AttackOutcomeCondition.XWithTagYMissesZ },
            { "x without tag y's attack misses", AttackOutcomeCondition.XWithoutTagYMissesZ },
            { "x with tag y counterattacks", AttackOutcomeCondition.XWithTagYCountersZ },
            { "x without tag y counterattacks", AttackOutcomeCondition.XWithoutTagYCountersZ },
            { "x with tag y lands a critical hit", AttackOutcomeCondition.XWithTagYCritsZ },
            { "x without tag y lands a critical hit", AttackOutcomeCondition.XWithoutTagYCritsZ },
            { "x with tag y takes a critical hit", AttackOutcomeCondition.ZWithTagYCritsX },
            { "x without tag y takes a critical hit", AttackOutcomeCondition.ZWithoutTagYCritsX },
            { "x defeats an opponent character with tag y", DefeatCondition.XDefeatsZWithTagY },
            { "x defeats an opponent character without tag y", DefeatCondition.XDefeatsZWithoutTagY },
            { "x with tag y defeats an opponent character", DefeatCondition.XWithTagYDefeatsZ },
            { "x without tag y defeats an opponent character", DefeatCondition.XWithoutTagYDefeatsZ },
            { "x with tag y is defeated", DefeatCondition.ZDefeatsXWithTagY },
            { "x without tag y is defeated", DefeatCondition.ZDefeatsXWithoutTagY },
            { "at the end of x with tag y's turn", TurnMomentCondition.AtTheEndOfXWithTagYTurn },
            { "at the end of x without tag y's turn", TurnMomentCondition.AtTheEndOfXWithoutTagYTurn },
            { "at the start of x with tag y's turn", TurnMomentCondition.AtTheStartOfXWithTagYTurn },
            { "at the start of x without tag y's turn", TurnMomentCondition.AtTheStartOfXWithoutTagYTurn },
            { "x has tag y at match start", TurnMomentCondition.XHasTagYAtMatchStart },
            { "x does not have tag y at match start", TurnMomentCondition.XNotHasTagYAtMatchStart },
            { "x has tag y on active skill execution", TurnMomentCondition.XHasTagYOnActiveSkillExecution },
            { "x does not have tag y on active skill execution", TurnMomentCondition.XNotHasTagYOnActiveSkillExecution },
            { "x has tag y on damage activation", DamageActivationCondition.XHasTagYOnDamageActivation },
            { "x does not have tag y on damage activation", DamageActivationCondition.XNotHasTagYOnDamageActivation },
            { "x hp is above y on damage activation", DamageActivationCondition.XHpIsAboveYOnDamageActivation },
            { "x hp is below y on damage activation", DamageActivationCondition.XHpIsBelowYOnDamageActivation },
            { "x has tag y removed", TagManipulationCondition.XHasTagYRemoved },
            { "x loses tag y", TagManipulationCondition.XLosesTagY },
            { "x receives tag y", TagManipulationCondition.XReceivesTagY },
            { "x in y team is from battle region", BattleRegionCondition.XInYTeamIsFromBattleRegion }
        };

        public static ICondition CreateCondition(string condition, string conditionSubject, string conditionParameter)
        {
            // A null subject is turned into an empty string before parsing, so the parser is never
            // handed null.
            ETargetType subjectType = _targetTypeParser.Parse(conditionSubject ?? string.Empty);
            return CreateCondition(condition, subjectType, conditionParameter);
        }
        public static ICondition CreateCondition(string condition, ETargetType subjectType, string conditionParameter)
        {
            // The check trims and ignores case, so " None " also yields an always-true condition
            // without touching the table.
            if (string.IsNullOrEmpty(condition) || condition.Trim().Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                return new ConstantCondition(true); // always true
            }

            // The table lookup does not trim, so any other phrase with surrounding spaces falls
            // through to the exception, as does a key whose parser is null.
            if (_map.TryGetValue(condition, out ConditionParser parser) && parser != null)
            {
                return parser.Invoke(subjectType, conditionParameter);
            }

            // The message carries the raw condition text so that the failing data entry can be
            // identified.
            throw new ArgumentException("[NewPrankConditionFactory::CreateCondition] Invalid condition: " +
                                        condition);
        }
    }
}
