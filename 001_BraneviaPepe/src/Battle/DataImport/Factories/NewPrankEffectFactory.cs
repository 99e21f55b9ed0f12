/*
 * Turns the text cells of one effect row into a BaseEffect. The static constructor fills a
 * case-insensitive map from effect name to builder method. CreateEffect looks the name up, then
 * parses the cells every effect shares (duration, chance, target, feedback step) and passes them,
 * along with the raw power and parameter text, to the chosen builder. Each builder parses the
 * power and parameter in its own way and calls one effect constructor. The builders all use shared
 * static parser instances, and a blank name or "none" produces no effect.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport.Parsers;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.DataImport.Factories
{
    public class NewPrankEffectFactory
    {
        #region Private definitions

        /// <summary>
        /// One signature covers every effect kind, so any builder can sit in the map. Builders
        /// simply ignore arguments they have no use for, such as the duration in the damage and
        /// turn meter builders.
        /// </summary>
        private delegate BaseEffect EffectBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep);
        
        #endregion
        
        #region Constructors

        static NewPrankEffectFactory()
        {
            // Keys are compared with OrdinalIgnoreCase, so "Deal Damage" finds the "deal damage"
            // builder. "none" maps to null, which makes it a known name that yields no effect
            // instead of an error. A new effect kind needs both a builder and an entry here, or
            // CreateEffect throws for its name.
            _effectBuilderMap = new Dictionary<string, EffectBuilder>(StringComparer.OrdinalIgnoreCase)
            {
                {"none", null},
                {"apply status effect", ApplyStatusEffectBuilder},
                {"apply random status effect", ApplyRandomStatusEffectBuilder},
                {"change stat flat", ChangeStatFlatBuilder},
                {"change stat percent", ChangeStatPercentBuilder},
                {"change stat base multiplier", ChangeBaseStatMultiplierBuilder},
                {"change turn meter", ChangeTurnMeterBuilder},
                {"convert status effect", ConvertStatusEffectBuilder},
                {"deal basic damage", DealBasicDamageBuilder},
                {"deal damage", DealDamageBuilder},
                {"deal percent damage", DealPercentDamageBuilder},
                {"decrease cooldown", DecreaseCooldownBuilder},
                {"grant boss buff", GrantBossBuffBuilder},
                {"grant resistance", GrantResistanceBuilder},
                {"grant skill", GrantSkillBuilder},
                {"grant special buff", GrantSpecialBuffBuilder},
                {"grant tag", GrantTagBuilder},
                {"heal based on caster", HealBasedOnCasterBuilder},
                {"heal based on target", HealBasedOnTargetBuilder},
                {"remove boss buff", RemoveBossBuffBuilder},
                {"remove skill", RemoveSkillBuilder},
                {"remove special buff", RemoveSpecialBuffBuilder},
                {"remove status effect", RemoveStatusEffectBuilder},
                {"remove tag", RemoveTagBuilder},
                {"steal status effect", StealStatusEffectBuilder},
                {"use skill", UseSkillBuilder}
            };
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Returns null for an empty name or "none" and throws ArgumentException for a name missing
        /// from the map. Otherwise it returns whatever the builder builds. conditionContent is used
        /// only when parsing the duration.
        /// </summary>
        public static BaseEffect CreateEffect(string conditionContent, string effectName, string durationContent,
            string chanceContent, string powerContent, string targetContent, string parameter, string feedbackStepContent)
        {
            // Only null or "" stops here. A name made of spaces still goes to the lookup, fails it
            // and throws.
            if (string.IsNullOrEmpty(effectName))
            {
                return null;
            }

            EffectBuilder effectBuilder;
            // The exception message includes the name, so a bad data row can be traced from the
            // error.
            if (!_effectBuilderMap.TryGetValue(effectName, out effectBuilder))
            {
                throw new ArgumentException("Invalid effect name: " + effectName);
            }

            // The lookup succeeded but the entry holds no builder. This is the "none" case.
            if (effectBuilder == null)
            {
                return null;
            }

            // The condition and duration cells are combined into one EffectDuration, with TurnEnd
            // passed as the tick event. The duration is parsed for every effect, even those whose
            // builders discard it.
            var duration = NewPrankEffectDurationParser.Parse(conditionContent, durationContent,
                EDurationTickEvent.TurnEnd);

            int feedbackStep;
            // The TryParse result is ignored. A missing or non-numeric feedback step becomes 0.
            Int32.TryParse(feedbackStepContent, out feedbackStep);
            
            // The second argument to the percent parser varies across this class. It is 1.0f for
            // chance, 0f for additive powers such as damage, flat stat changes and counts, and 1f
            // for multipliers such as stat percent and percent damage.
            var chance = NewPrankEffectPercentParser.Parse(chanceContent, 1.0f);
            // Uses the shared target parser, which was constructed with ETargetType.None.
            var targetType = _targetTypeParser.Parse(targetContent);

            // Power and parameter stay unparsed here, because their meaning depends on the effect
            // kind.
            return effectBuilder(powerContent, parameter, chance, duration, targetType, feedbackStep);
        }

        #endregion

        #region Private methods

        #region Builders

        /// <summary>
        /// This is the same as ApplyStatusEffectBuilder except that it passes true as the third
        /// ApplyStatusEffect argument. The two map names differ only in that flag.
        /// </summary>
        private static ApplyStatusEffect ApplyRandomStatusEffectBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // true is passed as the status parser's second argument here and in the remove and
            // steal builders. Grant resistance passes false.
            var statusEffectTypes = _statusEffectParser.Parse(parameterData, true);
            var power = NewPrankStatusEffectPowerParser.Parse(powerData);
            return new ApplyStatusEffect(statusEffectTypes, power, true, duration, chance, targetType, feedbackStep);
        }

        private static ApplyStatusEffect ApplyStatusEffectBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var statusEffectTypes = _statusEffectParser.Parse(parameterData, true);
            var power = NewPrankStatusEffectPowerParser.Parse(powerData);
            return new ApplyStatusEffect(statusEffectTypes, power, false, duration, chance, targetType, feedbackStep);
        }

        /// <summary>
        /// The three stat builders share this shape and differ in the EChangeStatMethod chosen and
        /// the second percent argument: 0f for Flat, and 1f for BaseMultiplier and TotalMultiplier.
        /// </summary>
        private static ChangeStatEffect ChangeStatFlatBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var stat = _statParser.Parse(parameterData);
            return new ChangeStatEffect(power, EChangeStatMethod.Flat, stat, duration, chance, targetType, feedbackStep);
        }

        private static ChangeStatEffect ChangeBaseStatMultiplierBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 1f);
            var stat = _statParser.Parse(parameterData);
            return new ChangeStatEffect(power, EChangeStatMethod.BaseMultiplier, stat, duration, chance, targetType, feedbackStep);
        }

        private static ChangeStatEffect ChangeStatPercentBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 1f);
            var stat = _statParser.Parse(parameterData);
            return new ChangeStatEffect(power, EChangeStatMethod.TotalMultiplier, stat, duration, chance, targetType, feedbackStep);
        }

        /// <summary>
        /// Only power, chance, target and feedback step are used. The parameter cell and the
        /// duration are ignored.
        /// </summary>
        private static ChangeTurnMeterEffect ChangeTurnMeterBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            return new ChangeTurnMeterEffect(power, chance, targetType, feedbackStep);
        }

        private static ConvertStatusEffect ConvertStatusEffectBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var type = _statusEffectParser.Parse(parameterData, true);
            // The power is truncated by the cast rather than rounded with BattleMath.RoundToInt as
            // in the other count builders, so 2.9 becomes 2 here but would become 3 there.
            return new ConvertStatusEffect(type, (int) power, chance, targetType, feedbackStep);
        }

        /// <summary>
        /// Basic and plain damage parse the same cells and differ only in the leading true or false
        /// flag. The parameter cell is read as a percent bonus.
        /// </summary>
        private static DamageEffect DealBasicDamageBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var skillEffectBonus = NewPrankEffectPercentParser.Parse(parameterData, 0f);
            return new DamageEffect(true, power, skillEffectBonus, chance, targetType, feedbackStep);
        }

        private static DamageEffect DealDamageBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var skillEffectBonus = NewPrankEffectPercentParser.Parse(parameterData, 0f);
            return new DamageEffect(false, power, skillEffectBonus, chance, targetType, feedbackStep);
        }

        private static DamagePercentEffect DealPercentDamageBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The power is parsed with 1f as the second argument, unlike the 0f used by the other
            // damage builders.
            var power = NewPrankEffectPercentParser.Parse(powerData, 1f);
            var skillEffectBonus = NewPrankEffectPercentParser.Parse(parameterData, 0f);
            return new DamagePercentEffect(power, skillEffectBonus, chance, targetType, feedbackStep);
        }

        private static DecreaseCooldownEffect DecreaseCooldownBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The skill name is trimmed, and "none" in any casing becomes an empty string, so "
            // None " and "none" both give "".
            var skillName = parameterData.Trim();
            if (string.Equals(skillName, "none", StringComparison.OrdinalIgnoreCase))
            {
                skillName = string.Empty;
            }
            
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            // The power is rounded to a whole number of cooldown steps with BattleMath.RoundToInt.
            var roundedPower = BattleMath.RoundToInt(power);
            return new DecreaseCooldownEffect(skillName, roundedPower, chance, targetType, feedbackStep);
        }

        private static GrantBossBuffEffect GrantBossBuffBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The parameter text is passed through as is, without trimming or splitting. The same
            // holds for the other grant, remove and use skill builders that take a name.
            var bossBuffInstance = parameterData;
            return new GrantBossBuffEffect(bossBuffInstance, duration, chance, targetType, feedbackStep);
        }

        private static GrantResistanceEffect GrantResistanceBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The same parameter text is read by both the status parser and the resistance parser,
            // each with false as its second argument.
            var statusEffectTypes = _statusEffectParser.Parse(parameterData, false);
            var effectResistances = _effectResistanceParser.Parse(parameterData, false);
            var power = NewPrankEffectPercentParser.Parse(powerData, 1f);
            return new GrantResistanceEffect(statusEffectTypes, effectResistances, duration, power, chance, targetType, feedbackStep);
        }

        private static GrantSkillEffect GrantSkillBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var skillInstance = parameterData;
            // The grant builders pass the duration on. The matching remove builders below take no
            // duration.
            return new GrantSkillEffect(skillInstance, duration, chance, targetType, feedbackStep);
        }

        private static GrantSpecialBuffEffect GrantSpecialBuffBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var specialBuffInstance = parameterData;
            return new GrantSpecialBuffEffect(specialBuffInstance, duration, chance, targetType, feedbackStep);
        }

        private static GrantTagEffect GrantTagBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The tag list splits on commas and spaces and drops empty pieces, so "a, b,,c"
            // becomes ["a","b","c"]. The same split is used when removing tags.
            var tagIds = parameterData.Split(new[] {',', ' '}, StringSplitOptions.RemoveEmptyEntries);
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            // The power is rounded to an int before it reaches the effect.
            var roundedPower = BattleMath.RoundToInt(power);
            return new GrantTagEffect(tagIds, roundedPower, duration, chance, targetType, feedbackStep);
        }

        /// <summary>
        /// The two heal builders differ only in whose stat scales the heal: Perpetrator here, and
        /// Target in the next builder.
        /// </summary>
        private static HealEffect HealBasedOnCasterBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var valueMultiplier = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var stat = _statParser.Parse(parameterData);
            return new HealEffect(valueMultiplier, stat, EHealEffectStatSource.Perpetrator, chance, targetType, feedbackStep);
        }

        private static HealEffect HealBasedOnTargetBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var valueMultiplier = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var stat = _statParser.Parse(parameterData);
            return new HealEffect(valueMultiplier, stat, EHealEffectStatSource.Target, chance, targetType, feedbackStep);
        }

        private static RemoveBossBuffEffect RemoveBossBuffBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The raw parameter names the boss buff to remove. No duration is involved.
            var bossBuffType = parameterData;
            return new RemoveBossBuffEffect(bossBuffType, chance, targetType, feedbackStep);
        }

        private static RemoveSkillEffect RemoveSkillBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var skillType = parameterData;
            return new RemoveSkillEffect(skillType, chance, targetType, feedbackStep);
        }

        private static RemoveSpecialBuffEffect RemoveSpecialBuffBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var specialBuffType = parameterData;
            return new RemoveSpecialBuffEffect(specialBuffType, chance, targetType, feedbackStep);
        }

        private static RemoveStatusEffect RemoveStatusEffectBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var statusEffectTypes = _statusEffectParser.Parse(parameterData, true);
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var roundedPower = BattleMath.RoundToInt(power);
            // The power is rounded to an int before being passed as the removal amount. The tag
            // removal and steal builders follow the same pattern.
            return new RemoveStatusEffect(statusEffectTypes, roundedPower, chance, targetType, feedbackStep);
        }

        private static RemoveTagEffect RemoveTagBuilder(string powerData, string parameterData, float chance,
            EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var tagIds = parameterData.Split(new[] {',', ' '}, StringSplitOptions.RemoveEmptyEntries);
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var roundedPower = BattleMath.RoundToInt(power);
            return new RemoveTagEffect(tagIds, roundedPower, chance, targetType, feedbackStep);
        }

        private static StealStatusEffect StealStatusEffectBuilder(string powerData, string parameterData,
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            var statusEffectTypes = _statusEffectParser.Parse(parameterData, true);
            var power = NewPrankEffectPercentParser.Parse(powerData, 0f);
            var roundedPower = BattleMath.RoundToInt(power);
            return new StealStatusEffect(statusEffectTypes, roundedPower, chance, targetType, feedbackStep);
        }
        
        private static UseSkillEffect UseSkillBuilder(string powerData, string parameterData, 
            float chance, EffectDuration duration, ETargetType targetType, int feedbackStep)
        {
            // The raw parameter is used as the skill name, untrimmed, unlike the trimmed name in
            // the cooldown builder.
            var skillName = parameterData;
            return new UseSkillEffect(skillName, chance, targetType, feedbackStep);
        }

        #endregion

        #endregion


        #region Fields

        /// <summary>
        /// Assigned once in the static constructor and only read afterwards. readonly fixes the
        /// reference, not the contents.
        /// </summary>
        private static readonly Dictionary<string, EffectBuilder> _effectBuilderMap;

        /// <summary>
        /// The parsers are static and shared by every CreateEffect call. Their field initializers
        /// run before the static constructor body, so they exist before any builder can run.
        /// </summary>
        private static readonly NewPrankEffectStatParser _statParser = new NewPrankEffectStatParser();
        /// <summary>
        /// ETargetType.None is given to the target parser when it is constructed.
        /// </summary>
        private static readonly NewPrankEffectTargetTypeParser _targetTypeParser = new NewPrankEffectTargetTypeParser(ETargetType.None);
        private static readonly NewPrankEffectStatusTypeParser _statusEffectParser = new NewPrankEffectStatusTypeParser();
        private static readonly NewPrankEffectResistanceParser _effectResistanceParser =
            new NewPrankEffectResistanceParser();
        
        #endregion
    }
}
