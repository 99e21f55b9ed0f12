/*
 * Maps stat changes and status effect types to fixed lowercase tag strings, and supplies one
 * constant tag for knocked-out characters. The two list-returning methods fill and return one
 * shared static list instead of a new one. Each call therefore clears whatever the previous call
 * returned, so a caller must copy or finish enumerating a result before calling either method
 * again. A non-empty result holds a specific tag followed by a general polarity tag.
 */
using System.Collections.Generic;
using System.Text;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills {
    public static class TagManager {
        /// <summary>
        /// Reused by both list methods, so no list is allocated per call, and each result stays
        /// valid only until the next call to either method.
        /// </summary>
        private static readonly List<string> _tagsBuffer = new List<string>();

        /// <summary>
        /// A constant string that never touches the shared buffer, so other calls cannot change it.
        /// </summary>
        public static string GetKnockedOutTag() {
            return "is_dead";
        }

        /// <summary>
        /// Always returns two tags: a direction-plus-stat tag, then a general direction tag. For
        /// example, Defense with -5 gives "debuff_defense" followed by "debuffed".
        /// </summary>
        public static IEnumerable<string> GetBuffTags(ECharacterStat stat, float changeAmount) {
            StringBuilder tagBuilder = new StringBuilder();

            // Zero counts as a buff here (>=) but as a debuff in the second tag (>), so a change
            // of 0 on Attack yields "buff_attack" together with "debuffed".
            tagBuilder.Append(changeAmount >= 0f ? "buff_" : "debuff_");

            switch (stat) {
                case ECharacterStat.Attack:
                    tagBuilder.Append("attack");
                    break;

                case ECharacterStat.Defense:
                    tagBuilder.Append("defense");
                    break;

                case ECharacterStat.CurrentHealth:
                    tagBuilder.Append("health");
                    break;

                case ECharacterStat.ActionTimerSpeed:
                    tagBuilder.Append("speed");
                    break;

                case ECharacterStat.Critical:
                    tagBuilder.Append("critical");
                    break;

                case ECharacterStat.DodgeChance:
                    tagBuilder.Append("dodge");
                    break;

                case ECharacterStat.Lifesteal:
                    tagBuilder.Append("lifesteal");
                    break;

                // A stat without its own case uses its enum name in lowercase, so renaming that
                // enum member changes the tag.
                default:
                    tagBuilder.Append(stat.ToString().ToLowerInvariant());
                    break;
            }

            // Clearing here discards the list any caller still holds from the previous call.
            _tagsBuffer.Clear();

            _tagsBuffer.Add(tagBuilder.ToString());
            _tagsBuffer.Add(changeAmount > 0f ? "buffed" : "debuffed");

            return _tagsBuffer;
        }

        /// <summary>
        /// Adds one type-specific tag, then one polarity tag.
        /// </summary>
        public static IEnumerable<string> GetStatusEffectTags(EStatusEffectType statusEffectType) {
            _tagsBuffer.Clear();

            // Every type listed here also appears in exactly one polarity group below, so it gets
            // two tags; a type missing from both switches returns an empty list.
            switch (statusEffectType) {
                case EStatusEffectType.Stun:
                    _tagsBuffer.Add("status_stun");
                    break;

                case EStatusEffectType.Taunt:
                    _tagsBuffer.Add("status_taunt");
                    break;

                case EStatusEffectType.Hidden:
                    _tagsBuffer.Add("status_hidden");
                    break;

                case EStatusEffectType.SureCritical:
                    _tagsBuffer.Add("status_sure_critical");
                    break;

                case EStatusEffectType.AttackUp:
                    _tagsBuffer.Add("status_attack_up");
                    break;

                case EStatusEffectType.AttackDown:
                    _tagsBuffer.Add("status_attack_down");
                    break;

                case EStatusEffectType.DefenseUp:
                    _tagsBuffer.Add("status_defense_up");
                    break;

                case EStatusEffectType.DefenseDown:
                    _tagsBuffer.Add("status_defense_down");
                    break;

                case EStatusEffectType.SpeedUp:
                    _tagsBuffer.Add("status_speed_up");
                    break;

                case EStatusEffectType.SpeedDown:
                    _tagsBuffer.Add("status_speed_down");
                    break;

                case EStatusEffectType.CriticalChanceUp:
                    _tagsBuffer.Add("status_critical_up");
                    break;

                case EStatusEffectType.CriticalChanceDown:
                    _tagsBuffer.Add("status_critical_down");
                    break;

                case EStatusEffectType.DodgeChanceUp:
                    _tagsBuffer.Add("status_dodge_up");
                    break;

                case EStatusEffectType.DodgeChanceDown:
                    _tagsBuffer.Add("status_dodge_down");
                    break;

                case EStatusEffectType.CounterChanceUp:
                    _tagsBuffer.Add("status_counter_up");
                    break;

                case EStatusEffectType.CounterChanceDown:
                    _tagsBuffer.Add("status_counter_down");
                    break;

                case EStatusEffectType.DamageOverTime:
                    _tagsBuffer.Add("status_damage_over_time");
                    break;
            }

            // Taunt, Hidden and SureCritical count as positive, and Stun and DamageOverTime as
            // negative, alongside the matching Up/Down pairs.
            switch (statusEffectType) {
                case EStatusEffectType.AttackUp:
                case EStatusEffectType.DefenseUp:
                case EStatusEffectType.SpeedUp:
                case EStatusEffectType.CriticalChanceUp:
                case EStatusEffectType.DodgeChanceUp:
                case EStatusEffectType.CounterChanceUp:
                case EStatusEffectType.Taunt:
                case EStatusEffectType.Hidden:
                case EStatusEffectType.SureCritical:
                    _tagsBuffer.Add("status_positive");
                    break;

                case EStatusEffectType.AttackDown:
                case EStatusEffectType.DefenseDown:
                case EStatusEffectType.SpeedDown:
                case EStatusEffectType.CriticalChanceDown:
                case EStatusEffectType.DodgeChanceDown:
                case EStatusEffectType.CounterChanceDown:
                case EStatusEffectType.Stun:
                case EStatusEffectType.DamageOverTime:
                    _tagsBuffer.Add("status_negative");
                    break;
            }

            return _tagsBuffer;
        }
    }
}
