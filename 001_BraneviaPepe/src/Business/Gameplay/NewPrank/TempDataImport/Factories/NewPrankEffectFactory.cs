/*
 * Turns one effect's row of text cells into an IEffect, or null when the effect name is empty or
 * "none". CreateEffect first parses duration, power, chance, target and feedback id for every
 * named effect, then matches the name without regard to case and builds that effect type. The
 * parameter cell is read differently for each type: as a charge cost, a stat, a status type or a
 * raw skill id. The three dictionary parsers are shared statics, created once in the static
 * constructor and reused across calls.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Factories
{
    public class NewPrankEffectFactory
    {
        /// <summary>
        /// Shared by every call; each builds its lookup table on its first Parse and keeps it.
        /// </summary>
        private static readonly NewPrankEffectStatParser _statParser;
        private static readonly NewPrankEffectStatusTypeParser _statusEffectParser;
        private static readonly NewPrankEffectTargetTypeParser _targetTypeParser;

        #region Effect Names

        /// <summary>
        /// Names are compared to the whole cell without trimming, so "Deal Damage" matches but
        /// "deal damage " does not.
        /// </summary>
        private const string _noneEffectId = "none";
        private const string _dealDamageEffectId = "deal damage";
        private const string _dealBasicDamageEffectId = "deal basic damage";
        private const string _healBasedOnCasterId = "heal based on caster";
        private const string _healBasedOnTargetId = "heal based on target";
        private const string _changeStatPercentId = "change stat percent";
        private const string _changeStatFlatId = "change stat flat";
        private const string _applyStatusEffectId = "apply status effect";
        private const string _changeTurnMeterId = "change turn meter";
        private const string _grantSkillEffectId = "grant skill";
        private const string _useSkillEffectId = "use skill";

        #endregion Effect Names

        static NewPrankEffectFactory()
        {
            _statParser = new NewPrankEffectStatParser();
            _statusEffectParser = new NewPrankEffectStatusTypeParser();
            // With the None fallback, an empty, single-space or "None" target cell yields
            // ETargetType.None instead of throwing.
            _targetTypeParser = new NewPrankEffectTargetTypeParser(ETargetType.None);
        }

        /// <summary>
        /// Throws ArgumentException for an unknown name or for any cell its parser rejects; the
        /// skill importer catches these per row.
        /// </summary>
        public static IEffect CreateEffect(string effectName, string durationContent, string chanceContent, string powerContent, string targetContent, string parameter, string feedbackStepContent)
        {
            if (string.IsNullOrEmpty(effectName) || string.Equals(effectName, _noneEffectId, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // Parsed for every effect type, so a duration cell that is not a whole number,
            // "instant" or "permanent" throws even for effects that take no duration.
            int duration = NewPrankEffectDurationParser.Parse(durationContent);
            // A "none" cell gives 1.0 for both power and chance.
            float power = NewPrankEffectPercentParser.Parse(powerContent, 1.0f);
            float chance = NewPrankEffectPercentParser.Parse(chanceContent, 1.0f);
            ETargetType targetType = _targetTypeParser.Parse(targetContent);
            int feedbackId;
            // The parse result is ignored: on failure feedbackId is left at 0, so an empty or
            // "abc" cell gives id 0.
            int.TryParse(feedbackStepContent, out feedbackId);

            if (string.Equals(effectName, _dealDamageEffectId, StringComparison.OrdinalIgnoreCase))
            {
                // "none" gives a charge cost of 0; an empty cell throws because the percent parser
                // accepts only numbers or "none".
                float chargeCost = NewPrankEffectPercentParser.Parse(parameter, 0.0f);
                return new DealDamageEffect(targetType, power, chargeCost, chance, false, feedbackId);
            }

            if (string.Equals(effectName, _dealBasicDamageEffectId, StringComparison.OrdinalIgnoreCase))
            {
                float chargeCost = NewPrankEffectPercentParser.Parse(parameter, 0.0f);
                // Differs from the plain damage case only in the fifth argument, true here.
                return new DealDamageEffect(targetType, power, chargeCost, chance, true, feedbackId);
            }

            if (string.Equals(effectName, _healBasedOnCasterId, StringComparison.OrdinalIgnoreCase))
            {
                // The stat table is case-sensitive, so "Attack" parses while "attack" throws.
                ECharacterStat stat = _statParser.Parse(parameter);
                return new HealBasedOnCasterEffect(targetType, power, chance, stat, feedbackId);
            }

            if (string.Equals(effectName, _healBasedOnTargetId, StringComparison.OrdinalIgnoreCase))
            {
                ECharacterStat stat = _statParser.Parse(parameter);
                return new HealBasedOnTargetEffect(targetType, power, chance, stat, feedbackId);
            }

            if (string.Equals(effectName, _changeStatPercentId, StringComparison.OrdinalIgnoreCase))
            {
                ECharacterStat stat = _statParser.Parse(parameter);
                // The argument order here is duration, chance, power, which differs from the heal
                // constructors' power-then-chance order.
                return new ChangeStatPercentEffect(duration, chance, power, targetType, stat, feedbackId);
            }

            if (string.Equals(effectName, _changeStatFlatId, StringComparison.OrdinalIgnoreCase))
            {
                ECharacterStat stat = _statParser.Parse(parameter);
                return new ChangeStatFlatEffect(duration, chance, power, targetType, stat, feedbackId);
            }

            if (string.Equals(effectName, _applyStatusEffectId, StringComparison.OrdinalIgnoreCase))
            {
                // Status names match without regard to case, unlike stat names.
                EStatusEffectType statusType = _statusEffectParser.Parse(parameter);
                return new ApplyStatusEffect(duration, chance, power, targetType, statusType, feedbackId);
            }

            if (string.Equals(effectName, _changeTurnMeterId, StringComparison.OrdinalIgnoreCase))
            {
                return new ChangeTurnMeterEffect(chance, power, targetType, feedbackId);
            }

            if (string.Equals(effectName, _grantSkillEffectId, StringComparison.OrdinalIgnoreCase))
            {
                // Passed on as the raw cell text; nothing here checks that a skill with this id is
                // loaded.
                string skillToGrantId = parameter;
                return new GrantSkillEffect(duration, chance, targetType, skillToGrantId, feedbackId);
            }

            if (string.Equals(effectName, _useSkillEffectId, StringComparison.OrdinalIgnoreCase))
            {
                string skillToUseId = parameter;
                // Also the raw parameter text.
                return new UseSkillEffect(chance, power, targetType, skillToUseId, feedbackId);
            }

            throw new System.ArgumentException(string.Format("Invalid effect name: {0}", effectName));
        }
    }
}
