/*
 * Maps status effect names to EStatusEffectType for the apply status effect case, using the lookup
 * in SimpleDictionaryParser. It is the only parser here whose table ignores case. Text must still
 * match exactly apart from case, with no trimming.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers
{
    public class NewPrankEffectStatusTypeParser : SimpleDictionaryParser<EStatusEffectType>
    {
        // ReSharper disable once StringLiteralTypo
        protected override Dictionary<string, EStatusEffectType> CreateParseDictionary()
        {
            // OrdinalIgnoreCase lets "stun" and "STUN" both parse as Stun, while "Stun " with a
            // trailing space still throws.
            Dictionary<string, EStatusEffectType> result = new Dictionary<string, EStatusEffectType>(StringComparer.OrdinalIgnoreCase)
            {
                {"Stun", EStatusEffectType.Stun},
                {"Taunt", EStatusEffectType.Taunt},
                {"Hidden", EStatusEffectType.Hidden},
                {"Sure Critical", EStatusEffectType.SureCritical},
                {"Attack Up", EStatusEffectType.AttackUp},
                {"Attack Down", EStatusEffectType.AttackDown},
                {"Defense Up", EStatusEffectType.DefenseUp},
                {"Defense Down", EStatusEffectType.DefenseDown},
                {"Speed Up", EStatusEffectType.SpeedUp},
                {"Speed Down", EStatusEffectType.SpeedDown},
                {"Critical Chance Up", EStatusEffectType.CriticalChanceUp},
                {"Critical Chance Down", EStatusEffectType.CriticalChanceDown},
                {"Dodge Chance Up", EStatusEffectType.DodgeChanceUp},
                {"Dodge Chance Down", EStatusEffectType.DodgeChanceDown},
                {"Counter Chance Up", EStatusEffectType.CounterChanceUp},
                {"Counter Chance Down", EStatusEffectType.CounterChanceDown},
                {"Damage Over Time", EStatusEffectType.DamageOverTime},
            };

            return result;
        }
    }
}
