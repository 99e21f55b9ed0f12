/*
 * Maps each named set of status effects to a fixed array of effect types, and answers whether a
 * type belongs to a set. The six base arrays are written out by hand, and two more are built by
 * concatenating them when the class is first initialised. Static initialisers run in the order
 * they are written, so the concatenated arrays must stay below the arrays they draw from, or
 * Concat would receive null and throw. Every lookup returns one of these shared static arrays.
 */
using System;
using System.Linq;

namespace Branevia.Pepe.Battle.Skills.Enumeration
{
    public static class EStatusEffectSetExtensionMethods
    {
        #region Arrays with values
        /// <summary>
        /// Twelve entries; the last six are the stat and chance boosts that also appear in the
        /// convertible set.
        /// </summary>
        private static readonly EStatusEffectType[] _allPositiveStatusEffects =
        {
            EStatusEffectType.Taunt,
            EStatusEffectType.Hidden,
            EStatusEffectType.SureCounter,
            EStatusEffectType.SureCritical,
            EStatusEffectType.SureDodge,
            EStatusEffectType.HealOverTime,
            EStatusEffectType.AttackUp,
            EStatusEffectType.DefenseUp,
            EStatusEffectType.SpeedUp,
            EStatusEffectType.CounterChanceUp,
            EStatusEffectType.CriticalChanceUp,
            EStatusEffectType.DodgeChanceUp
        };

        /// <summary>
        /// Twelve entries that mirror the positive array: each of its last six is the
        /// GetConvertedType opposite of the matching positive entry.
        /// </summary>
        private static readonly EStatusEffectType[] _allNegativeStatusEffects =
        {
            EStatusEffectType.Stun,
            EStatusEffectType.DenyCounter,
            EStatusEffectType.DenyCritical,
            EStatusEffectType.DenyDodge,
            EStatusEffectType.Silence,
            EStatusEffectType.DamageOverTime,
            EStatusEffectType.AttackDown,
            EStatusEffectType.DefenseDown,
            EStatusEffectType.SpeedDown,
            EStatusEffectType.CounterChanceDown,
            EStatusEffectType.CriticalChanceDown,
            EStatusEffectType.DodgeChanceDown
        };

        /// <summary>
        /// The three plain stat boosts; each maps to an entry of the array below under
        /// GetConvertedType.
        /// </summary>
        private static readonly EStatusEffectType[] _statUpStatusEffects =
        {
            EStatusEffectType.AttackUp,
            EStatusEffectType.DefenseUp,
            EStatusEffectType.SpeedUp
        };

        private static readonly EStatusEffectType[] _statDownStatusEffects =
        {
            EStatusEffectType.AttackDown,
            EStatusEffectType.DefenseDown,
            EStatusEffectType.SpeedDown
        };

        /// <summary>
        /// Chance stats rather than base stats; SpecialStatUpStatusEffects returns exactly these
        /// three.
        /// </summary>
        private static readonly EStatusEffectType[] _specialStatUpStatusEffects =
        {
            EStatusEffectType.CounterChanceUp,
            EStatusEffectType.CriticalChanceUp,
            EStatusEffectType.DodgeChanceUp
        };

        private static readonly EStatusEffectType[] _specialStatDownStatusEffects =
        {
            EStatusEffectType.CounterChanceDown,
            EStatusEffectType.CriticalChanceDown,
            EStatusEffectType.DodgeChanceDown
        };
        

        // This isn't necessarily comprehensive
        private static readonly EStatusEffectType[] _allStatusEffects =
            Enumerable.Empty<EStatusEffectType>()
            .Concat(_allPositiveStatusEffects)
            .Concat(_allNegativeStatusEffects)
            .ToArray();

        
        // This isn't necessarily comprehensive
        private static readonly EStatusEffectType[] _convertibleStatusEffects =
            Enumerable.Empty<EStatusEffectType>()
            .Concat(_statUpStatusEffects)
            .Concat(_statDownStatusEffects)
            .Concat(_specialStatUpStatusEffects)
            .Concat(_specialStatDownStatusEffects)
            .ToArray();
        #endregion

        /// <summary>
        /// Returns the shared array itself, so a caller that writes into it changes the answer for
        /// every later caller. AllStatusEffects yields 24 types, the 12 positive then the 12
        /// negative. ConvertibleStatusEffects yields 12, in this order: stat ups, stat downs,
        /// chance ups, chance downs. A value outside the eight cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static EStatusEffectType[] GetStatusEffectTypes(this EStatusEffectSet statusEffectSet)
        {
            switch (statusEffectSet)
            {
                case EStatusEffectSet.AllStatusEffects: return _allStatusEffects;
                case EStatusEffectSet.PositiveStatusEffects: return _allPositiveStatusEffects;
                case EStatusEffectSet.NegativeStatusEffects: return _allNegativeStatusEffects;
                case EStatusEffectSet.ConvertibleStatusEffects: return _convertibleStatusEffects;
                case EStatusEffectSet.StatUpStatusEffects: return _statUpStatusEffects;
                case EStatusEffectSet.StatDownStatusEffects: return _statDownStatusEffects;
                case EStatusEffectSet.SpecialStatUpStatusEffects: return _specialStatUpStatusEffects;
                case EStatusEffectSet.SpecialStatDownStatusEffects: return _specialStatDownStatusEffects;
                default: throw new ArgumentOutOfRangeException("statusEffectSet", statusEffectSet, "Invalid status effect set.");
            }
        }

        public static bool Contains(this EStatusEffectSet statusEffectSet, EStatusEffectType statusEffectType)
        {
            // Linear scan over at most 24 entries; an unknown set throws through
            // GetStatusEffectTypes rather than returning false.
            var set = statusEffectSet.GetStatusEffectTypes();

            for (int i = 0; i < set.Length; i++)
            {
                if (set[i] == statusEffectType)
                    return true;
            }

            return false;
        }
    }
}
