/*
 * Turns status effect types and stat changes into the tag strings put on characters, filling
 * either a caller's list or a new array. A status effect gives its own tag plus a set tag taken
 * from EStatusEffectSet. A stat change gives a stat tag for its direction plus a general buffed or
 * debuffed tag. All the strings are fixed here, so changing one changes the name every test of
 * that tag must use.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills
{
    /// <summary>
    /// Names the tags that buffs, debuffs and status effects put on a character. The flow and the
    /// conditions test these names, e.g. "status_stun", "status_taunt" or "status_silence".
    /// </summary>
    public static class TagManager
    {
        /// <summary>
        /// The type's own tag first, then "status_positive" or "status_negative" for the set it
        /// belongs to. None gives no tags.
        /// </summary>
        public static void GetStatusEffectTags(EStatusEffectType statusEffectType, List<string> tags)
        {
            // Null means the type has no tag (None or any unlisted type); then nothing is added,
            // not even a set tag.
            string statusTag = GetStatusEffectTag(statusEffectType);
            if (statusTag == null)
            {
                return;
            }

            // Appends to the caller's list without clearing it, so repeated calls with the same
            // list accumulate tags.
            tags.Add(statusTag);

            // The positive set is tested first; a type in neither set gets only its own tag.
            if (EStatusEffectSet.PositiveStatusEffects.Contains(statusEffectType))
            {
                tags.Add("status_positive");
            }
            else if (EStatusEffectSet.NegativeStatusEffects.Contains(statusEffectType))
            {
                tags.Add("status_negative");
            }
        }

        public static void GetStatusEffectTags(EStatusEffectType statusEffectType, out string[] tags)
        {
            // A capacity of two covers the most tags the list overload adds. None gives an empty
            // array, never null.
            var tagList = new List<string>(2);
            GetStatusEffectTags(statusEffectType, tagList);
            tags = tagList.ToArray();
        }

        /// <summary>
        /// A stat change gives two tags, e.g. +5 Attack gives "buff_attack" and "buffed", -5 gives
        /// "debuff_attack" and "debuffed".
        /// </summary>
        public static void GetBuffTags(ECharacterStat stat, float changeAmount, out string[] tags)
        {
            // A change of zero counts as a buff and gives "buff_..." and "buffed".
            bool isBuff = changeAmount >= 0f;
            tags = new[]
            {
                (isBuff ? "buff_" : "debuff_") + GetStatTagName(stat),
                isBuff ? "buffed" : "debuffed"
            };
        }

        /// <summary>
        /// MaxHealth and CurrentHealth share "health", and the chance stats drop "chance". Any
        /// other stat uses its enum name in lower case, with the words run together.
        /// </summary>
        private static string GetStatTagName(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.MaxHealth:
                case ECharacterStat.CurrentHealth:
                    return "health";
                case ECharacterStat.CounterChance:
                    return "counter";
                case ECharacterStat.CriticalChance:
                    return "critical";
                case ECharacterStat.DodgeChance:
                    return "dodge";
                default:
                    return stat.ToString().ToLowerInvariant();
            }
        }

        /// <summary>
        /// Chance effects are named without "chance"; for example, CounterChanceUp gives
        /// "status_counter_up".
        /// </summary>
        private static string GetStatusEffectTag(EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.Taunt: return "status_taunt";
                case EStatusEffectType.Hidden: return "status_hidden";
                case EStatusEffectType.SureCounter: return "status_sure_counter";
                case EStatusEffectType.SureCritical: return "status_sure_critical";
                case EStatusEffectType.SureDodge: return "status_sure_dodge";
                case EStatusEffectType.HealOverTime: return "status_heal_over_time";
                case EStatusEffectType.AttackUp: return "status_attack_up";
                case EStatusEffectType.DefenseUp: return "status_defense_up";
                case EStatusEffectType.SpeedUp: return "status_speed_up";
                case EStatusEffectType.CounterChanceUp: return "status_counter_up";
                case EStatusEffectType.CriticalChanceUp: return "status_critical_up";
                case EStatusEffectType.DodgeChanceUp: return "status_dodge_up";
                case EStatusEffectType.Stun: return "status_stun";
                case EStatusEffectType.DenyCounter: return "status_deny_counter";
                case EStatusEffectType.DenyCritical: return "status_deny_critical";
                case EStatusEffectType.DenyDodge: return "status_deny_dodge";
                case EStatusEffectType.Silence: return "status_silence";
                case EStatusEffectType.DamageOverTime: return "status_damage_over_time";
                case EStatusEffectType.AttackDown: return "status_attack_down";
                case EStatusEffectType.DefenseDown: return "status_defense_down";
                case EStatusEffectType.SpeedDown: return "status_speed_down";
                case EStatusEffectType.CounterChanceDown: return "status_counter_down";
                case EStatusEffectType.CriticalChanceDown: return "status_critical_down";
                case EStatusEffectType.DodgeChanceDown: return "status_dodge_down";
                default: return null;
            }
        }
    }
}
